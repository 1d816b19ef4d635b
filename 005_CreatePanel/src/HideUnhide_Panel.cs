/*
 * Shows or hides the name attribute on block references the user picks. A selection filtered to
 * block references is read, and in one transaction each reference's first TERMNAME or PATCHNAME
 * attribute has its visibility flipped. A selection that does not end with OK returns without
 * changing anything.
 */
using System;
using ACSM = ZwSoft.ZwCAD.ApplicationServices;
using ZwRuntime = ZwSoft.ZwCAD.Runtime;
using ZwDb = ZwSoft.ZwCAD.DatabaseServices;
using ZwEd = ZwSoft.ZwCAD.EditorInput;
using ZwGe = ZwSoft.ZwCAD.Geometry;

namespace CreatePanel
{
    class HideUnhide_Panel
    {
        public HideUnhide_Panel()
        {
            ACSM.Document acDoc = ACSM.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
                return;
            ZwDb.Database acCurDb = acDoc.Database;
            ZwEd.Editor acDocEd = acDoc.Editor;

            // DXF group 0 set to "INSERT" keeps only block references, so the as-cast to
            // BlockReference below gets a reference for every selected id.
            ZwDb.TypedValue[] acTypValAr = new ZwDb.TypedValue[1];
            acTypValAr.SetValue(new ZwDb.TypedValue(
                            (int)ZwDb.DxfCode.Start,
                            "INSERT"), 0);

            // Assign the filter values and associate with the selection set
            ZwEd.SelectionFilter filter = new ZwEd.SelectionFilter(acTypValAr);

            ZwEd.PromptSelectionResult res = acDocEd.GetSelection(filter);
            if (res.Status == ZwEd.PromptStatus.OK)
            {
                // Access the selection set
                ZwEd.SelectionSet set = res.Value;

                // Get all the object id values from the selection set
                ZwDb.ObjectIdCollection idc = new ZwDb.ObjectIdCollection(set.GetObjectIds());
                using (acDoc.LockDocument())
                using (ZwDb.Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    // Each reference is flipped on its own, so in a selection with mixed states
                    // each attribute moves to the opposite of its own state.
                    foreach (ZwDb.ObjectId id in idc)
                    {
                        ZwDb.AttributeReference acAttRef1 = null;
                        ZwDb.BlockReference acBlkRef = tr.GetObject(id, ZwDb.OpenMode.ForWrite) as ZwDb.BlockReference;
                        ZwDb.AttributeCollection ZwDbAttColl = acBlkRef.AttributeCollection;
                        {
                            foreach (ZwDb.ObjectId objID in ZwDbAttColl)
                            {

                                ZwDb.DBObject ZwDbObj = tr.GetObject(objID, ZwDb.OpenMode.ForWrite);

                                ZwDb.AttributeReference objAtt = ZwDbObj as ZwDb.AttributeReference;

                                // The break means only the first matching attribute in each
                                // reference is flipped. A reference with both tags keeps the later
                                // one unchanged, and a reference with neither tag is left as it
                                // is.
                                if (objAtt.Tag.Equals("TERMNAME") || objAtt.Tag.Equals("PATCHNAME"))
                                {
                                    if (objAtt.Visible)
                                    {
                                        objAtt.Visible = false;
                                    }
                                    else
                                    {

                                        objAtt.Visible = true;
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // One commit saves the changes for every selected reference together.
                    tr.Commit();
                }
            }
            else
            {
                return;
            }
        }
    }
}
