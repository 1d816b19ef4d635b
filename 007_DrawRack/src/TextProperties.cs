/*
 * Applies a text height and width factor to the SYSNAME attribute of the chosen frame blocks. The
 * constructor first shows TextPropertiesWPF and stops unless it returns true. It then prompts for
 * a selection limited to inserts. Inside a locked write transaction it scans each block
 * reference's attributes and changes SYSNAME only when a FRAME attribute is present on the same
 * reference. A value of 0 from the dialog leaves that property as it was.
 */
using System.Collections.Generic;
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;

using dbg = System.Diagnostics.Debug;
using AcApp = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace DrawRack
{
    class TextProperties
    {
        public TextProperties()
        {
            TextPropertiesWPF _winpltplcr = new TextPropertiesWPF();
            // ShowDialog returns a nullable bool; both false and null end the command before any
            // prompt.
            var result1 = _winpltplcr.ShowDialog();
            if (result1 != true)
            {
                return;
            }
            // Already parsed by the dialog; blank or unparsable fields arrive as 0.
            GalririoTextProperty _avctxtprpt = _winpltplcr.GetTextProperties();
            var listOfIds = new List<ObjectId>();


            ZwSoft.ZwCAD.ApplicationServices.Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // The dialog is shown before this check, so with no active document the entered values
            // are saved but not applied.
            if (acDoc == null) return;

            ZwSoft.ZwCAD.DatabaseServices.Database acDb = acDoc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = acDoc.Editor;

            // Only block references can be picked.
            ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterList = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[1] { new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)DxfCode.Start, "INSERT") };
            ZwSoft.ZwCAD.EditorInput.SelectionFilter filter = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterList);
            PromptSelectionResult result = ed.GetSelection(filter);
            if (result.Status == PromptStatus.OK)
            {
                SelectionSet participants = result.Value;
                ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection allImages = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection(participants.GetObjectIds());

                using (DocumentLock acLckDoc = acDoc.LockDocument())
                {
                    using (Transaction acTsTrns = acDb.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId acObjId in allImages)
                        {
                            if (acObjId.ObjectClass.Name != "AcDbBlockReference")
                            {

                            }
                            else
                            {
                                BlockReference acBlkRef = acTsTrns.GetObject(acObjId, OpenMode.ForWrite) as BlockReference;
                                AttributeCollection attCol = acBlkRef.AttributeCollection;
                                // A reference qualifies only when both the SYSNAME and FRAME tags
                                // are present; tags are compared case-sensitively.
                                bool sysnameFound = false;
                                bool frameinblockFound = false;
                                AttributeReference sysnameRef = new AttributeReference();
                                ObjectId sysnamereferenceId = new ObjectId();
                                foreach (ObjectId objId in attCol)
                                {
                                    // Attributes are read only. The SYSNAME attribute is reopened
                                    // for write below, and only on qualifying references.
                                    AttributeReference attRef = (AttributeReference)acTsTrns.GetObject(objId, OpenMode.ForRead);
                                    if (attRef.Tag.Equals("SYSNAME"))
                                    {
                                        sysnameFound = true;
                                        // If a reference carries several SYSNAME attributes, the
                                        // last one found is the one changed.
                                        sysnameRef = attRef;
                                        sysnamereferenceId = objId;
                                    }
                                    if (attRef.Tag.Equals("FRAME"))
                                    {
                                        frameinblockFound = true;
                                    }
                                }
                                // Both flags must be true; the non-short-circuit & gives the same
                                // result here.
                                if (sysnameFound == true & frameinblockFound == true)
                                {
                                    sysnameRef = (AttributeReference)acTsTrns.GetObject(sysnamereferenceId, OpenMode.ForWrite);
                                    // With size 2.5 and width 0, only the height becomes 2.5 and
                                    // the width factor keeps its current value.
                                    if (_avctxtprpt.TextSize > 0) sysnameRef.Height = _avctxtprpt.TextSize;
                                    if (_avctxtprpt.WidthFactor > 0) sysnameRef.WidthFactor = _avctxtprpt.WidthFactor;
                                }
                            }
                        }
                        // A single commit covers every selected reference.
                        acTsTrns.Commit();
                    }
                    ed.UpdateScreen();
                }
            }
            else
            {

            }

        }
    }
}
