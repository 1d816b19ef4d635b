/*
 * Registers the ChangeLocation command, which runs the whole interactive workflow inside the CL
 * constructor.
 */
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using System.Windows;

namespace LocationChanger
{
    public class CommandClass
    {
        [CommandMethod("ChangeLocation")]
        public void ChangeLoc()
        {
            CL cl = new CL();
        }
    }
}
