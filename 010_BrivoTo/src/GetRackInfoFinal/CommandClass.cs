using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using BrivoTo;
using ZwSoft.ZwCAD.Runtime;

namespace GetRackInfoFinal
{
    /// <summary>
    /// Класс, реализующий команду GetInfo.
    /// Команда вызывает форму GetRackInfo_wpf
    /// </summary>
    public class CommandClass
    {
        //Ссылка на блок, выбранный в чертеже
        private static BlockReference br = null;

        //Метод, вызываемый при вызове команды GetInfo
        [CommandMethod("GetInfo")]
        public void SelectBlock()
        {
            //Вызов формы GetRackInfo_wpf
            GetRackInfo_wpf form = new GetRackInfo_wpf();
            // Show opens the window modelessly, so the command returns at once while the window
            // stays open; the window is created anew on every GetInfo call.
            form.Show();
        }

        private List<string> TypeOfSignal = new List<string>();

        private List<BlockReference> SelectedBR = new List<BlockReference>();

        private List<string> TypeOfDrawing = new List<string>();
    }    
}
