/*
 * Applies a text height and width factor chosen in a WPF dialog to the name and type attributes of
 * selected connector blocks. Once the dialog is confirmed, it prompts for block references and
 * opens each one's attributes in a single transaction. It changes TERMNAME or PATCHNAME attributes
 * when the Sysname option is set and TYPE attributes when Connector is set, then commits and
 * refreshes the screen.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using CreatePanel.GUI;

namespace CreatePanel
{
    class TextProperties
    {
        public TextProperties()
        {
            TextPropertiesWPF window = new TextPropertiesWPF();
            bool? result = window.ShowDialog();
            // Only an explicit OK (true) continues; false or null ends the command with no
            // changes.
            if (result == true)
            {
                GalririoTextProperty avTextPr = window.GetTextProperties();
                List<ObjectId> notValidConnectors = new List<ObjectId>();

                Document doc = Application.DocumentManager.MdiActiveDocument;
                // The dialog is shown before this check, so with no active document the user's
                // choices are discarded.
                if (doc == null) return;
                Database db = doc.Database;
                Editor edt = doc.Editor;
                TypedValue[] tval = new TypedValue[1];
                tval.SetValue(new TypedValue(0, "INSERT"), 0);
                SelectionFilter filter = new SelectionFilter(tval);
                PromptSelectionResult acSSPrompt;
                acSSPrompt = edt.GetSelection(filter);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    ObjectIdCollection selectedConnectorIds = new ObjectIdCollection(acSSet.GetObjectIds());
                    using (DocumentLock acLckDoc = doc.LockDocument())
                    {
                        using (Transaction tx = db.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId objId in selectedConnectorIds)
                            {
                                // Ids whose class isn't a block reference are skipped before being
                                // opened.
                                if (objId.ObjectClass.Name != "AcDbBlockReference")
                                    continue;

                                BlockReference selectedConnector = tx.GetObject(objId, OpenMode.ForWrite) as BlockReference;
                                AttributeCollection attCol = selectedConnector.AttributeCollection;

                                foreach (ObjectId attId in attCol)
                                {

                                    AttributeReference attRef = tx.GetObject(attId, OpenMode.ForWrite) as AttributeReference;
                                    if (attRef.Tag.Equals("TERMNAME") || attRef.Tag.Equals("PATCHNAME"))
                                    {
                                        // Both settings come from the same dialog result, so name
                                        // and type attributes get an identical size and width
                                        // factor when both flags are on.
                                        if (avTextPr.Sysname)
                                        {
                                            attRef.Height = avTextPr.TextSize;
                                            attRef.WidthFactor = avTextPr.WidthFactor;
                                        }
                                    }

                                    if (attRef.Tag.Equals("TYPE"))
                                    {
                                        if (avTextPr.Connector)
                                        {
                                            attRef.Height = avTextPr.TextSize;
                                            attRef.WidthFactor = avTextPr.WidthFactor;
                                        }
                                    }
                                }
                            }
                            // All attribute changes are committed together; UpdateScreen then
                            // redraws while the document is still locked.
                            tx.Commit();
                        }
                        edt.UpdateScreen();
                    }
                }
            }


        }
    }
}
