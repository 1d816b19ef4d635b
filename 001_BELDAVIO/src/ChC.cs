using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace BELDAVIO
{
    /// <summary>
    /// Change connectors: the user picks a connector text inside a device block (a connector's
    /// type on its signal layer, or its description on the layer's _Note) and types its new
    /// text; the device's definition holds the text, so only that device changes. Repeats until
    /// the user presses Enter or cancels. The constructor does the work.
    /// </summary>
    public class ChC
    {
        public ChC()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            while (true)
            {
                PromptNestedEntityResult picked = ed.GetNestedEntity(new PromptNestedEntityOptions("\nSelect connector text in a device"));
                if (picked.Status != PromptStatus.OK) return;

                using (doc.LockDocument())
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        AttributeDefinition text = tr.GetObject(picked.ObjectId, OpenMode.ForRead) as AttributeDefinition;
                        // The block's own texts (manufacturer, model) lie on the Device_ layers.
                        if (text == null || !text.Constant || text.Layer.StartsWith("Device_"))
                        {
                            ed.WriteMessage("\nThis is not a connector text.");
                            continue;
                        }
                        PromptStringOptions options = new PromptStringOptions("\nNew text <" + text.TextString + ">");
                        options.AllowSpaces = true;
                        PromptResult answer = ed.GetString(options);
                        if (answer.Status == PromptStatus.OK && answer.StringResult != "")
                        {
                            text.UpgradeOpen();
                            text.TextString = answer.StringResult;
                        }
                        tr.Commit();
                    }
                }
                ed.Regen();
            }
        }
    }
}
