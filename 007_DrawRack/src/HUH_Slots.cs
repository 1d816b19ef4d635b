/*
 * Toggles the visibility of the Slot and Row attribute definitions inside the block definitions
 * behind the block references the user selects. The whole command runs in the constructor. It
 * prompts for a selection limited to inserts, locks the document and opens each reference's block
 * definition for write. It then flips Invisible on each matching attribute definition and commits
 * once. The editor is regenerated at the end whether or not a selection was made.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using dbg = System.Diagnostics.Debug;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

using System.Windows;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;

using System.Windows.Controls;
using System.Windows.Interop;
using ZwSoft.ZwCAD.GraphicsInterface;
using Microsoft.Win32;
using System.Windows.Threading;

namespace DrawRack
{
    class HUH_Slots
    {
        public HUH_Slots()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            TypedValue[] acTypValAr = new TypedValue[1];
            // The DXF start filter "INSERT" limits picking to block references.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);

            SelectionFilter acSlctFltr = new SelectionFilter(acTypValAr);
            // A cancelled or empty pick skips straight to the regeneration at the end.
            PromptSelectionResult acSSPrompt = acDocEd.GetSelection(acSlctFltr);
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;
                ObjectIdCollection allImages = new ObjectIdCollection(acSSet.GetObjectIds());

                // The document lock is held for the whole write transaction.
                using (DocumentLock acLckDoc = acDoc.LockDocument())
                {
                    using (Transaction acTsTrns = acDoc.TransactionManager.StartTransaction())
                    {
                        dbg.WriteLine("acSSet.count " + acSSet.Count);
                        // Flipping twice would undo the change: with two selected references to
                        // one block, Invisible would go true and then back to false.
                        HashSet<ObjectId> toggledBlocks = new HashSet<ObjectId>();
                        foreach (ObjectId acObjId in allImages)
                        {
                            if (acObjId.ObjectClass.Name != "AcDbBlockReference")
                            {
                                
                            }
                            else
                            {
                                // Opened for write so its graphics can be flagged as modified
                                // after the definition changes.
                                BlockReference acBlkRef = acTsTrns.GetObject(acObjId, OpenMode.ForWrite) as BlockReference;
                                AttributeCollection attCol = acBlkRef.AttributeCollection;
                                ObjectId acObjId2 = acBlkRef.BlockTableRecord;
                                // A block is toggled once, however many of its references are
                                // selected.
                                if (!toggledBlocks.Add(acObjId2)) continue;
                                BlockTableRecord acBlkTblRec = (BlockTableRecord)acTsTrns.GetObject(acObjId2, OpenMode.ForWrite);
                                List<AttributeDefinition> ABCsAttributes = new List<AttributeDefinition>();
                                int i = 0;
                                // Iterates the entities of the block definition; only attribute
                                // definitions are inspected.
                                foreach (ObjectId acObjIdAttDef in acBlkTblRec)
                                {
                                    if (acObjIdAttDef.ObjectClass.Name == "AcDbAttributeDefinition")
                                    {
                                        AttributeDefinition aff = acTsTrns.GetObject(acObjIdAttDef, OpenMode.ForWrite) as AttributeDefinition;
                                        // Tags are matched case-insensitively as "Slot" and "Row",
                                        // so the upper-case tags stored in the drawing match.
                                        if (aff.Tag.Equals("Slot", StringComparison.OrdinalIgnoreCase) || aff.Tag.Equals("Row", StringComparison.OrdinalIgnoreCase))
                                        {
                                            i++;

                                            // Each matching definition flips independently. A
                                            // visible Slot and an invisible Row become an
                                            // invisible Slot and a visible Row.
                                            if (aff.Invisible != true)
                                            {
                                                aff.Invisible = true;
                                            }
                                            else
                                            {
                                                aff.Invisible = false;
                                            }
                                        }
                                    }
                                    else
                                    {

                                    }
                                }
                                // Flags this reference for redraw, since it displays the changed
                                // definition.
                                acBlkRef.RecordGraphicsModified(true);
                            }
                        }
                        acTsTrns.Commit();
                    }
                }
            }
            else
            {

            }
            // Regen plus UpdateScreen refreshes the display after the commit.
            acDocEd.Regen();
            acDocEd.UpdateScreen();
        }
    }
}
