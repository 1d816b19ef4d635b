/*
 * Builds one Note per equipment item that has a non-empty Sysname and fills in its text from notes
 * stored as xdata on block references in the model space of the active drawing. The private
 * GetNotes scans the drawing once per call and builds a map from name text to note. The public
 * GetNotes then looks up each Sysname in that map and uses an empty text when there is no match.
 * The scan also registers the BELDAVIONote application name if the drawing lacks it, so reading
 * notes can modify the drawing.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using System.Collections.ObjectModel;

namespace Scheme_Manager.Notes
{
    public static class NoteModel
    {
        public static ObservableCollection<Note> GetNotes(List<EquipmentItems> equipmentList)
        {
            ObservableCollection<Note> notes = new ObservableCollection<Note>();
            // The map is built once before the loop, so the drawing is scanned once per call
            // however long the equipment list is.
            Dictionary<string, string> dictNotes = GetNotes();
            foreach (EquipmentItems equipmentItem in equipmentList)
            {
                // Items with a null or empty Sysname are skipped, so the result can be shorter
                // than the input list.
                if (!string.IsNullOrEmpty(equipmentItem.Sysname))
                {
                    Note note = new Note();
                    note.Sysname = equipmentItem.Sysname;
                    note.Manufacturer = equipmentItem.Manufacturer;
                    note.Model = equipmentItem.Model;
                    try
                    {
                        // A missing key throws KeyNotFoundException, which the catch below turns
                        // into an empty note.
                        note.Text = dictNotes[note.Sysname];
                    }
                    catch (Exception)
                    {
                        note.Text = "";
                    }
                    notes.Add(note);
                }
            }
            return notes;
        }
        /// <summary>
        /// Maps the text of a naming attribute to the note held in the block's BELDAVIONote xdata,
        /// reading model space only.
        /// </summary>
        private static Dictionary<string, string> GetNotes()
        {
            Dictionary<string, string> notes = new Dictionary<string, string>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (DocumentLock acLckDoc = doc.LockDocument())
            {
                using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                {
                    var regAppTbl = acTrans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                    // Registering the application name writes to the drawing, which is why the
                    // table is upgraded to write mode and the transaction is committed below.
                    if (!regAppTbl.Has("BELDAVIONote"))
                    {
                        using (var regAppTblRec = new RegAppTableRecord())
                        {
                            regAppTblRec.Name = "BELDAVIONote";
                            regAppTbl.UpgradeOpen();
                            regAppTbl.Add(regAppTblRec);
                            acTrans.AddNewlyCreatedDBObject(regAppTblRec, true);
                        }
                    }
                    var bTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var btr_modelspace = acTrans.GetObject(bTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId objectId in btr_modelspace)
                    {
                        // Checking the class name first avoids opening entities that are not block
                        // references.
                        if (objectId.ObjectClass.Name == "AcDbBlockReference")
                        {
                            BlockReference acBlkRef = (BlockReference)acTrans.GetObject(objectId, OpenMode.ForRead);
                            foreach (ObjectId xObjectId in acBlkRef.AttributeCollection)
                            {
                                AttributeReference acAttRef = (AttributeReference)acTrans.GetObject(xObjectId, OpenMode.ForRead);
                                // Any of these four tags serves as the block's name, so a block
                                // with more than one such tag can add one entry per tag.
                                if (acAttRef.Tag == "SYSNAME" || acAttRef.Tag == "PATCHNAME" || acAttRef.Tag == "TERMNAME" || acAttRef.Tag == "RACKNAME")
                                {
                                    // Blocks without BELDAVIONote xdata contribute nothing.
                                    ResultBuffer resBuffer = ((Entity)acBlkRef).GetXDataForApplication("BELDAVIONote");
                                    if (resBuffer != null)
                                    {
                                        // The first block wins, and a later block with the same
                                        // name text is ignored instead of throwing on a duplicate
                                        // key.
                                        if (!notes.ContainsKey(acAttRef.TextString))
                                        {
                                            // Takes the second item in the buffer, since the first
                                            // xdata item is the application name entry.
                                            notes.Add(acAttRef.TextString, resBuffer.AsArray()[1].Value.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
            return notes;
        }
    }
}
