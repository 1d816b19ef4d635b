using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace BELDAVIO
{
    /// <summary>
    /// Move comments: asks a selection of device blocks, then opens MoveCommGUI, which restacks
    /// their SYSNAME, POWER, LOCATION and IP in the order the user picks. The constructor does the
    /// work.
    /// </summary>
    public class MoveComm
    {
        public MoveComm()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            SelectionFilter filter = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "INSERT") });
            PromptSelectionResult result = doc.Editor.GetSelection(filter);
            if (result.Status != PromptStatus.OK) return;

            MoveCommGUI gui = new MoveCommGUI(new ObjectIdCollection(result.Value.GetObjectIds()));
            gui.ShowDialog();
        }
    }
}
