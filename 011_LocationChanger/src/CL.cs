/*
 * Runs the ChangeLocation workflow. The user first picks a chassis block whose SYSNAME attribute
 * names the frame, then fills in a frame type, a start slot and a slot count in MainForm, then
 * picks blocks one after another. Each picked block gets a LOCATION string built from those
 * values. Before each assignment, CheckLocation scans model space for any LOCATION that already
 * claims one of the requested slots, and ChangeParametresOtherBlocks then copies the new location
 * to the blocks that share the picked block's previous SYSNAME. CheckLocation reads fields that
 * the constructor sets, and a failed pick or a busy slot restarts the whole sequence with a new
 * instance.
 */
using System;
using System.Linq;
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Colors;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using System.Text.RegularExpressions;

namespace LocationChanger
{
    class CL
    {
        /// <summary>
        /// SYSNAME text read from the chassis block; CheckLocation also uses it as the prefix when
        /// testing for Full-frame conflicts.
        /// </summary>
        private string _sysname;
        /// <summary>
        /// Frame type from the dialog: "Full", "Input" or "Output", or null if no radio button was
        /// checked.
        /// </summary>
        private string _frameType;
        /// <summary>
        /// Slot count kept as typed text; it is converted again with Convert.ToInt32 each time a
        /// location is built or the index advances.
        /// </summary>
        private string _slots;

        /// <summary>
        /// Group 2 holds the first slot number and group 4 the optional last one, so "Slots.005-7"
        /// yields 005 and 7, while "Slot.005" leaves group 4 empty.
        /// </summary>
        private Regex _slotsRegex = new Regex(@"(Slot.|Slots.)(\d+)(-)?(\d+)?");

        public CL()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions opt = new PromptEntityOptions("\nChoose the chassis block");
            opt.SetRejectMessage("\nOnly GALRIRIO blocks!");
            opt.AddAllowedClass(typeof(BlockReference), true);

            PromptEntityResult res = ed.GetEntity(opt);

            // Only a cancel stops here; the attribute scan below decides whether the picked block
            // counts as a chassis.
            if (res.Status == PromptStatus.Cancel)
            {
                ed.WriteMessage("\nYou did not select GALRIRIO's block");
                return ;
            }

            MainForm mform = new MainForm();
            mform.ShowDialog();

            // DialogResult is a nullable bool, so closing the window without pressing Submit
            // leaves it null and ends the command.
            if (mform.DialogResult != true)
            {
                return;
            }
            _frameType = mform.ReturnType();
            string index = mform.ReturnIndex();
            
            // An empty start index becomes -1, which means no slot part is added to the location
            // and the slot count is not validated.
            var idx = index == "" ? -1 : Convert.ToInt32(index);

            _slots = mform.ReturnSlots();

            int slotsCount = 0;
            // slotsCount stays 0 when idx is 0 or less; it is only used to size the busy-slot
            // check.
            if (idx > 0 && !int.TryParse(_slots, out slotsCount))
            {
                ed.WriteMessage("\nSlots value must be a whole number");
                return;
            }

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                bool contain = false;
                BlockReference bref = tr.GetObject(res.ObjectId,
                                                    OpenMode.ForRead)
                                                                    as BlockReference;
                // Only the SYSNAME attribute matters here; a block without it is rejected as not a
                // chassis.
                var attCol = bref.AttributeCollection;
                foreach (ObjectId id in attCol)
                {
                    AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (attRef.Tag == "SYSNAME")
                    {
                        _sysname = attRef.TextString;
                        contain = true;
                        break;
                    }
                }

                if (!contain)
                {
                    ed.WriteMessage("\nYou did not select GALRIRIO's block");
                    tr.Commit();
                    return;
                }
             
                tr.Commit();
            }

            while (true)
            {

                // Example: SYSNAME "R1" with type "Input" gives "R1,Input", the prefix that every
                // location of this frame starts with.
                string sysnameWithType = string.Format("{0},{1}", _sysname, _frameType);
                string location = "";
                // With idx 5 and one slot the result is "R1,Input,Slot.005"; with three slots it
                // is "R1,Input,Slots.005-7", where the end number is not zero-padded. When idx is
                // 0 or less, the location stays empty.
                if (idx > 0)
                    location = Convert.ToInt32(_slots) == 1 ? string.Format("{0},Slot.{1}", sysnameWithType, idx.ToString("D3")) : string.Format("{0},Slots.{1}", sysnameWithType, idx.ToString("D3") + "-" + (idx - 1 + Convert.ToInt32(_slots)).ToString());
            
                PromptEntityOptions opt2 = new PromptEntityOptions("\nChoose block to change location");
                opt2.SetRejectMessage("\nOnly GALRIRIO blocks!");
                opt2.AddAllowedClass(typeof(BlockReference), true);
                // AllowNone lets Enter end the pick with a non-OK status, which the next check
                // handles.
                opt2.AllowNone = true;

                PromptEntityResult res2 = ed.GetEntity(opt2);

                // Any non-OK result restarts the command from the chassis prompt with a new
                // instance; once that nested run returns, this loop ends.
                if (res2.Status != PromptStatus.OK)
                {
                    CL cl = new CL();
                    return;
                }

                // Every slot the new location covers is checked: idx 5 with 3 slots tests 005, 006
                // and 007, and the first occupied one is reported.
                int span = idx > 0 ? Math.Max(1, slotsCount) : 1;
                string busySlot = Enumerable.Range(idx, span).Select(s => s.ToString("D3")).FirstOrDefault(s => CheckLocation(sysnameWithType, s));
                if (busySlot != null)
                {
                    MessageBox.Show(String.Format("Slot {0} is not empty!", busySlot));
                    CL cl = new CL();
                    return;
                }

                // This stays empty if the block has no SYSNAME attribute ahead of its LOCATION
                // attribute, because the loop below stops at LOCATION.
                string oldSysname = "";
                // Attributes are opened for write, so the edit happens under a document lock.
                using (doc.LockDocument())
                {
                    using (Transaction tr2 = doc.TransactionManager.StartTransaction())
                    {
                        BlockReference bref2 = tr2.GetObject(res2.ObjectId,
                                                    OpenMode.ForWrite)
                                                                    as BlockReference;
                        var attCol2 = bref2.AttributeCollection;
                        foreach (ObjectId id in attCol2)
                        {
                            AttributeReference attRef2 = tr2.GetObject(id, OpenMode.ForWrite) as AttributeReference;
                            if (attRef2.Tag == "SYSNAME")
                            {
                                oldSysname = attRef2.TextString;
                               
                            }
                            if (attRef2.Tag == "LOCATION")
                            {
                                attRef2.TextString = location;
                                break;
                            }
                        }
                        tr2.Commit();
                        //Save xdata
                        XData.SetXData("GALRIRIOFrameCard", location, bref2.ObjectId);
                    }
                }
                // Copies the new location to the blocks whose SYSNAME equals the picked block's
                // old SYSNAME, so they take the same location.
                ChangeParametresOtherBlocks(location, oldSysname);
                // The next pick starts right after this range, so idx 5 with 3 slots moves to 8.
                if (idx > 0)
                    idx = idx + Convert.ToInt32(_slots);
            }
         }

        //Check - slot already is contained or not
        private bool CheckLocation(string frameName,string slot)
        {
            // Returns true when any LOCATION attribute in model space already occupies the given
            // slot for this frame, or clashes with it through a Full frame on the same SYSNAME.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            bool res = false;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId id in btr)
                {
                    if (id.ObjectClass.Name != "AcDbBlockReference") continue;
                    BlockReference bref = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                    var attCol = bref.AttributeCollection;

                    foreach (ObjectId idAtt in attCol)
                    {
                        AttributeReference attRef = tr.GetObject(idAtt, OpenMode.ForRead) as AttributeReference;
                        if (attRef.Tag == "LOCATION")
                        {
                            //check for Slots.
                            Match matches = _slotsRegex.Match(attRef.TextString);
                            // Multi-slot locations get every covered slot appended, so
                            // "R1,Input,Slots.005-7" becomes "R1,Input,Slots.005-7 006 007" and
                            // the Contains test finds inner slots too; the first slot is already
                            // in the text.
                            string modifiedSlot = attRef.TextString;
                            if (matches.Groups.Count > 2)
                            {
                                if (matches.Groups[4].Value != "")
                                {
                                    for (int i = Convert.ToInt32(matches.Groups[2].Value) + 1; i <= Convert.ToInt32(matches.Groups[4].Value); i++)
                                    {
                                        modifiedSlot = modifiedSlot + " " + i.ToString().PadLeft(3, '0');
                                    }
                                }
                            }

                            // This is the first of three conflict rules: same frame prefix and
                            // slot; a Full frame of this SYSNAME already on the slot; or a new
                            // Full frame where any frame of this SYSNAME holds the slot. The slot
                            // test is a substring match on the expanded text.
                            if (attRef.TextString.StartsWith(frameName) && modifiedSlot.Contains(slot))
                            {
                                res = true;
                            }
                            if (attRef.TextString.StartsWith(_sysname + ",") && attRef.TextString.Contains("Full") && modifiedSlot.Contains(slot))
                            {
                                res = true;
                            }
                            if (attRef.TextString.StartsWith(_sysname + ",") && frameName.Contains("Full") && modifiedSlot.Contains(slot))
                                res = true;
                        }
                    }
                }
                tr.Commit();
            }

            return res;
        }

        private void ChangeParametresOtherBlocks(string location,string sysname)
        {
            // Sets LOCATION on each model-space block reference whose SYSNAME equals sysname;
            // because flag is set per block during the attribute loop, SYSNAME must come before
            // LOCATION in attribute order for the write to happen.
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Returns quietly when no document is active.
            if (doc == null) return;

            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;

                    //Loop through each block in block table record
                    foreach (ObjectId id in btr)
                    {
                        // open the entity
                       Entity ent = null;
                       ent = tr.GetObject(id, OpenMode.ForRead) as Entity;

                        if (ent is BlockReference)
                        {
                            BlockReference br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;

                            //check attributes
                            AttributeCollection attCol = br.AttributeCollection;

                            bool flag = false;
                            foreach (ObjectId arId in attCol)
                            {
                                // Each attribute is opened for write, whether or not it ends up
                                // changed.
                                var obj = tr.GetObject(arId, OpenMode.ForWrite) as DBObject;
                                var ar = obj as AttributeReference;
                                if (ar.Tag.Equals("SYSNAME") && ar.TextString.Equals(sysname))
                                {
                                    flag = true;
                                }
                                if (ar.Tag.Equals("LOCATION") & flag)
                                {
                                   ar.TextString = location;
                                }
                            }                         
                        }
                        
                    }
                    tr.Commit();
                }
            }

        }
    }
}
