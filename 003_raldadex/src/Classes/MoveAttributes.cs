/*
 * Lets the user move block attributes by dragging, repeating until a selection prompt is cancelled
 * or fails. Each pick is a nested selection, so an attribute inside a block reference can be
 * chosen directly; only attributes tagged SYSNAME, FULL MODEL or SCALE are opened for write and
 * dragged with DisplacementJig, then the transaction is committed.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;

namespace raldadex.Classes;

public static class MoveAttributes
{
    public static void MoveAttribute()
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        if (doc == null)
            return;
        Database db = doc.Database;
        Editor ed = doc.Editor;
        
        while (true)
        {
            doc.Window.Focus();

            PromptNestedEntityOptions inPo = new PromptNestedEntityOptions("\nSelect Attribute");
            var res = ed.GetNestedEntity(inPo);
            // Any status other than OK, such as pressing Escape, ends the whole loop.
            if (res.Status != PromptStatus.OK)
            {
                return;
            }

            var id = res.ObjectId;
            // The document is locked before the transaction because the attribute is opened for
            // write.
            using (doc.LockDocument())
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    var matrix = Matrix3d.Identity;
                    
                    var ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    if (ent is AttributeReference att)
                    {
                        att = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;

                        // Tag matching is exact and case-sensitive; other attributes are passed
                        // over without any message.
                        if (att.Tag.Equals("SYSNAME") || att.Tag.Equals("FULL MODEL") || att.Tag.Equals("SCALE"))
                        {
                            var entity = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                            entity.TransformBy(matrix);
                    
                            
                            var jc = new DisplacementJig(entity, res.PickedPoint);
                            var pr = ed.Drag(jc);
                        }
                    }
                    
                    tr.Commit();
                    tr.Dispose();
                }
            }
        }
    }
}
