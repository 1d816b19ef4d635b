/*
 * Repeatedly asks the user to pick a nested entity and, when it is an attribute reference tagged
 * TERMNAME, SYSNAME, PATCHNAME or MODEL whose owning block reference also has a RACK attribute,
 * drags that attribute with DisplacementJig. Each pick runs in its own locked document and
 * transaction: a finished drag is committed, a cancelled drag is aborted and the prompt repeats.
 * The loop exits when there is no active document or the selection prompt does not return OK.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BELDAVIO
{
    public class MoveAttInBlock
    {        
        public MoveAttInBlock()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            while (true)
            {
                doc.Window.Focus();

                //1. Select your RACK
                PromptNestedEntityOptions PRack = new PromptNestedEntityOptions("\nSelect attribute in RACK");
                PromptNestedEntityResult ResultRack = ed.GetNestedEntity(PRack);
                // Pressing Escape or giving no pick here is what ends the command.
                if (ResultRack.Status != PromptStatus.OK) return;

                ObjectId id = ResultRack.ObjectId;

                using (doc.LockDocument())
                {
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {                        
                        //Matrix transformation to get coordinates relative to container block
                        Matrix3d m = Matrix3d.Identity;
                        //Get the picked entity
                        Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                        bool isOk = false;
                        bool isRACK = false;
                        if (ent is AttributeReference)
                        {
                            AttributeReference att_Ok = (AttributeReference)trans.GetObject(id, OpenMode.ForRead);
                            // The tag checks are case-sensitive, so "model" would not match.
                            if (att_Ok.Tag.Equals("TERMNAME") || att_Ok.Tag.Equals("SYSNAME") || att_Ok.Tag.Equals("PATCHNAME") || att_Ok.Tag.Equals("MODEL"))
                            {
                                isOk = true;
                                // An attribute reference's owner is the block reference that holds
                                // it.
                                BlockReference bl_Rack = trans.GetObject(att_Ok.OwnerId, OpenMode.ForRead) as BlockReference;
                                AttributeCollection atts = bl_Rack.AttributeCollection;//atribute collection

                                // The loop does not break, so isRACK is set if any attribute in
                                // the block is tagged RACK.
                                foreach (ObjectId arId in atts)
                                {
                                    DBObject obj = trans.GetObject(arId, OpenMode.ForRead);
                                    AttributeReference ar = obj as AttributeReference;
                                    if (ar.Tag.Equals("RACK"))
                                    {
                                        isRACK = true;
                                    }
                                }
                            }
                        }

                        // A pick that fails either check falls through to an empty commit and the
                        // loop prompts again.
                        if (isOk && isRACK)
                        {
                            Entity rack = (Entity)trans.GetObject(id, OpenMode.ForWrite);//atribute
                            // m is the identity matrix, so this call leaves the attribute where it
                            // is.
                            rack.TransformBy(m);//reset any jig transforms                            
                            // The jig moves the attribute by the cursor's offset from the picked
                            // point: picked at (10,5) and released at (12,8), it moves by (2,3).
                            DisplacementJig dj = new DisplacementJig(rack, ResultRack.PickedPoint);
                            PromptResult pr = ed.Drag(dj);
                            if (pr.Status != PromptStatus.OK)
                            {
                                // Aborting discards the moves the jig made to the attribute.
                                trans.Abort();
                                continue;
                            }
                        }
                        trans.Commit();
                    }
                }
            }
        }
    }
}
