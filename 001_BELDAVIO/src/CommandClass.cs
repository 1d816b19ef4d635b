using ZwSoft.ZwCAD.Runtime;

namespace BELDAVIO
{
    /// <summary>
    /// The commands of BELDAVIO: the main window (devices, block comments, tools, imports) and
    /// the block align window.
    /// </summary>
    public class CommandClass
    {
        [CommandMethod("BELDAVIO")]
        public void BELDAVIO()
        {
            new BELDAVIO_wpf().ShowDialog();
        }

        [CommandMethod("GALRIRIOBlockAlign")]
        public void GALRIRIOBlockAlign()
        {
            new BlocksAlign.GALRIRIOBlockAlign().ShowDialog();
        }
    }
}
