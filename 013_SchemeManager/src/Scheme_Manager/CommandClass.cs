/*
 * Registers the SchemeManager command with the CAD host. Running it first asks
 * LimeLM.SoftwareCanBeUsed, and only on a true result creates and shows a new SchemeManager.
 */
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.EditorInput;


using BELDAVIO;

namespace Scheme_Manager
{
    public class CommandClass
    {

        [CommandMethod("SchemeManager")]
        public void SM()
        {
            // check if program can be used
            var LM = new BELDAVIO.LimeLM();
            bool canBeUsed = LM.SoftwareCanBeUsed();

            // A false result ends the command silently, with no window and no message.
            if (!canBeUsed)
                return;

            SchemeManager SM = new SchemeManager();
            SM.Show();
        }
    }
}
