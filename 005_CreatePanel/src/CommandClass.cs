/*
 * Registers the CreatePanel command, which opens the Create_Panel window modally and shows the
 * message of any exception it throws in a message box.
 */
using System;
using ZwSoft.ZwCAD.Runtime;
using System.Windows;

namespace CreatePanel
{
    public class CommandClass
    {
        [CommandMethod("CreatePanel")]
        public void CP()
        {
            try
            {
                Create_Panel cp = new Create_Panel();
                cp.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
