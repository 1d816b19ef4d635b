/*
 * Flips selected terminal and patch connector blocks to the opposite orientation. The constructor
 * does all the work. It prompts for block references and reads each one's attributes into the
 * shared tagInfo table through GetTagData. When exactly seven expected tags match, it collects the
 * block definition's MText with GetMTextData and sorts it by X. It then erases the block and
 * passes the data to FlippedTerm, FlippedSinglePole or FlippedPatch with an "F" or "R" direction.
 * Finally it rewrites the XData of cable-label MText from ChangeCableLabels to follow the swapped
 * text order. Connectors with six matched tags are reselected and reported, and one transaction
 * covers every edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using System.Text.RegularExpressions;
using Exception = System.Exception;

namespace CreatePanel
{
    class Flip_Panel
    {
        /// <summary>
        /// Attribute currently being examined; GetTagData reads it, so it must be assigned before
        /// each GetTagData call.
        /// </summary>
        private AttributeReference attRef_temp;
        /// <summary>
        /// Count of recognised tags on the current connector, incremented once per GetTagData call;
        /// eight tag checks feed it, so a block carrying every recognised tag reaches 8 and matches
        /// none of the seven- or six-tag branches below.
        /// </summary>
        private int rvs;
        /// <summary>
        /// Seven rows of tag name (column 0) and value (column 1) by role: 0 name, 1 type, 2 width,
        /// 3 height, 4 depth, 5 location, 6 description or quantity. It is not cleared between
        /// connectors, so a row not set for one block keeps the previous block's entry.
        /// </summary>
        private string[,] tagInfo = new string[7, 2];
        /// <summary>
        /// Runs the whole flip command as soon as the object is constructed; nothing happens if no
        /// document is active or the selection prompt does not return OK.
        /// </summary>
        public Flip_Panel()
        {
            List<ObjectId> notValidConnectors = new List<ObjectId>();
            string rvs_F_R;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor edt = doc.Editor;
            TypedValue[] tval = new TypedValue[1];
            // Group code 0 filters on entity type, so only block references (INSERT) can be
            // picked.
            tval.SetValue(new TypedValue(0, "INSERT"), 0);
            SelectionFilter filter = new SelectionFilter(tval);
            PromptSelectionResult acSSPrompt;
            acSSPrompt = edt.GetSelection(filter);
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;
                ObjectIdCollection selectedConnectorIds = new ObjectIdCollection(acSSet.GetObjectIds());
                // The document is locked because the command writes to the database; the lock and
                // the single transaction cover every selected connector.
                using (DocumentLock acLckDoc = doc.LockDocument())
                {
                    using (Transaction tx = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId objId in selectedConnectorIds)
                        {
                            AttributeReference attRef_Name = null, attRef_Type = null;
                            BlockReference selectedConnector = tx.GetObject(objId, OpenMode.ForWrite) as BlockReference;
                            AttributeCollection attCol = selectedConnector.AttributeCollection;
                            // Reset per connector so the count reflects only this block's
                            // attributes.
                            rvs = 0;
                            foreach (ObjectId attId in attCol)
                            {
                                DBObject dbObj = tx.GetObject(attId, OpenMode.ForWrite);
                                attRef_temp = dbObj as AttributeReference;

                                // Each tag test is independent and fills its own tagInfo row; the
                                // name and type attributes are also kept because their positions
                                // decide the flip direction.
                                if (attRef_temp.Tag.Equals("TERMNAME") || attRef_temp.Tag.Equals("PATCHNAME"))
                                {
                                    attRef_Name = attRef_temp;
                                    GetTagData(0, 0);

                                }

                                if (attRef_temp.Tag.Equals("TYPE"))
                                {
                                    attRef_Type = attRef_temp;
                                    GetTagData(1, 0);
                                }

                                if (attRef_temp.Tag.Equals("TERMWIDTH") || attRef_temp.Tag.Equals("PATCHWIDTH"))
                                {
                                    GetTagData(2, 0);
                                }

                                if (attRef_temp.Tag.Equals("TERMHEIGHT") || attRef_temp.Tag.Equals("PATCHHEIGHT"))
                                {
                                    GetTagData(3, 0);
                                }

                                if (attRef_temp.Tag.Equals("TERMDEPTH") || attRef_temp.Tag.Equals("PATCHDEPTH"))
                                {
                                    GetTagData(4, 0);
                                }

                                if (attRef_temp.Tag.Equals("LOCATION"))
                                {
                                    GetTagData(5, 0);
                                }

                                if (attRef_temp.Tag.Equals("FULL DESCRIPTION"))
                                {
                                    GetTagData(6, 0);
                                }

                                // QUANTITY writes the same row as FULL DESCRIPTION, so when both
                                // exist the one enumerated later wins, and each still adds one to
                                // rvs.
                                if (attRef_temp.Tag.Equals("QUANTITY"))
                                {
                                    GetTagData(6, 0);
                                }
                            }

                            // Exactly seven matched tags plus a TERMNAME name tag selects the
                            // terminal path; tagInfo[0,0] holds whichever name tag was seen.
                            if (rvs == 7 && tagInfo[0, 0] == "TERMNAME")
                            {

                                ObjectId blkRecId = selectedConnector.BlockTableRecord;
                                BlockTableRecord blkRec = tx.GetObject(blkRecId, OpenMode.ForWrite) as BlockTableRecord;
                                List<MTextData> blockNr = new List<MTextData>();
                                // Counts every entity in the definition, MText or not; the total
                                // picks the replacement class below.
                                int number = 0;

                                foreach (ObjectId entID in blkRec)
                                {
                                    number = number + 1;
                                    // Checks the class name from the id, so non-MText entities are
                                    // skipped without being opened.
                                    if (entID.ObjectClass.Name != "AcDbMText")
                                        continue;
                                    MText text;
                                    if ((text = tx.GetObject(entID, OpenMode.ForWrite) as MText) != null)
                                    {
                                        var result = GetMTextData(text);
                                        blockNr.Add(result);
                                    }

                                }

                                // Name attribute left of the type attribute: text is sorted
                                // right-to-left and direction F is passed; otherwise left-to-right
                                // with R. Both attributes must have been found for this
                                // comparison.
                                if (attRef_Name.Position.X < attRef_Type.Position.X)
                                {
                                    blockNr = blockNr.OrderByDescending(x => x.X).ToList();
                                    rvs_F_R = "F";
                                    // The insertion point is captured before Erase so the
                                    // replacement is placed where the old block stood.
                                    Point3d insertionPoint = selectedConnector.Position;
                                    selectedConnector.Erase();
                                    // A definition with 20 or 22 entities is rebuilt as
                                    // FlippedTerm, any other count as FlippedSinglePole; both
                                    // receive tagInfo, the sorted text and the direction.
                                    if (number == 20 || number == 22)
                                    {
                                        FlippedTerm flTerm = new FlippedTerm(tagInfo, blockNr, insertionPoint, rvs_F_R);
                                    }
                                    else
                                    {
                                        FlippedSinglePole flSinglePole = new FlippedSinglePole(tagInfo, blockNr, insertionPoint, rvs_F_R);
                                    }


                                }
                                else
                                {
                                    blockNr = blockNr.OrderBy(x => x.X).ToList();
                                    rvs_F_R = "R";
                                    Point3d insertionPoint = selectedConnector.Position;
                                    selectedConnector.Erase();
                                    if (number == 20 || number == 22)
                                    {
                                        FlippedTerm flTerm = new FlippedTerm(tagInfo, blockNr, insertionPoint, rvs_F_R);
                                    }
                                    else
                                    {
                                        FlippedSinglePole flSinglePole = new FlippedSinglePole(tagInfo, blockNr, insertionPoint, rvs_F_R);
                                    }

                                }

                                rvs = 0;
                                // Cable labels are updated only for the 20- or 22-entity case.
                                if (number == 20 || number == 22)
                                {
                                    // The returned ids are opened as MText below; the lookup is
                                    // keyed by the application name plus the current tag and text
                                    // data.
                                    List<ObjectId> cableLabels = ChangeCableLabels.GetAllCableLabels("BELDAVIOMarkCablesReport", tagInfo, blockNr);
                                    foreach (ObjectId lblId in cableLabels)
                                    {
                                        MText lbl = (MText)tx.GetObject(lblId, OpenMode.ForWrite);
                                        // Labels without XData for that application are left
                                        // untouched.
                                        ResultBuffer resBuf = lbl.GetXDataForApplication("BELDAVIOMarkCablesReport");
                                        if (resBuf != null)
                                        {
                                            Regex reg = new Regex("([a-zA-z0-9., -/\\\\]+)?([|])?");
                                            // Expected XData layout: [0] application name, [1] a
                                            // string copied back unchanged, [2] and [3]
                                            // pipe-separated records of at least six fields
                                            // (insertion X, insertion Y, label text, a fourth
                                            // field written back empty, angle, width); fewer
                                            // fields makes ElementAt throw.
                                            TypedValue tVal = resBuf.AsArray()[0];
                                            TypedValue tVal2 = resBuf.AsArray()[1];

                                            string mtext1_txt = resBuf.AsArray()[2].Value.ToString();
                                            MatchCollection match = reg.Matches(mtext1_txt);
                                            string Mtext1_insX = mtext1_txt.Split('|').ElementAt(0);
                                            string Mtext1_insY = mtext1_txt.Split('|').ElementAt(1);
                                            string Mtext_old = mtext1_txt.Split('|').ElementAt(2);
                                            string Mtext1_angle = mtext1_txt.Split('|').ElementAt(4);
                                            string Mtext1_width = mtext1_txt.Split('|').ElementAt(5);

                                            string mtext2_txt = resBuf.AsArray()[3].Value.ToString();
                                            MatchCollection match2 = reg.Matches(mtext2_txt);
                                            string Mtext2_insX = mtext2_txt.Split('|').ElementAt(0);
                                            string Mtext2_insY = mtext2_txt.Split('|').ElementAt(1);
                                            string Mtext_old2 = mtext2_txt.Split('|').ElementAt(2);
                                            string Mtext2_angle = mtext2_txt.Split('|').ElementAt(4);
                                            string Mtext2_width = mtext2_txt.Split('|').ElementAt(5);

                                            // Label text is swapped between the two pairings of
                                            // the first four sorted texts, so blockNr needs at
                                            // least four entries. Example: texts A,1,B,2 turn
                                            // record 10|20|A1|x|0|5 into 10|20|2B||0|5; text
                                            // matching neither pairing is kept, but field 3 is
                                            // still emptied.
                                            if (blockNr[0].Text + blockNr[1].Text == Mtext_old)
                                            {
                                                mtext1_txt = $"{Mtext1_insX}|{Mtext1_insY}|{blockNr[3].Text + blockNr[2].Text}||{Mtext1_angle}|{Mtext1_width}";
                                            }
                                            else if (blockNr[3].Text + blockNr[2].Text == Mtext_old)
                                            {
                                                mtext1_txt = $"{Mtext1_insX}|{Mtext1_insY}|{blockNr[0].Text + blockNr[1].Text}||{Mtext1_angle}|{Mtext1_width}";
                                            }
                                            else
                                                mtext1_txt = $"{Mtext1_insX}|{Mtext1_insY}|{Mtext_old}||{Mtext1_angle}|{Mtext1_width}";

                                            // The second record gets the same swap, independently
                                            // of the first.
                                            if (blockNr[0].Text + blockNr[1].Text == Mtext_old2)
                                            {
                                                mtext2_txt = $"{Mtext2_insX}|{Mtext2_insY}|{blockNr[3].Text + blockNr[2].Text}||{Mtext2_angle}|{Mtext2_width}";
                                            }
                                            else if (blockNr[3].Text + blockNr[2].Text == Mtext_old2)
                                            {
                                                mtext2_txt = $"{Mtext2_insX}|{Mtext2_insY}|{blockNr[0].Text + blockNr[1].Text}||{Mtext2_angle}|{Mtext2_width}";
                                            }
                                            else
                                                mtext2_txt = $"{Mtext2_insX}|{Mtext2_insY}|{Mtext_old2}||{Mtext2_angle}|{Mtext2_width}";

                                            // The new buffer keeps the read order: application
                                            // name under group code 1001, then three strings under
                                            // 1000.
                                            using (ResultBuffer resBufCf = new ResultBuffer())
                                            {
                                                resBufCf.Add(new TypedValue(1001, tVal.Value.ToString()));
                                                resBufCf.Add(new TypedValue(1000, tVal2.Value.ToString()));

                                                resBufCf.Add(new TypedValue(1000, mtext1_txt));
                                                resBufCf.Add(new TypedValue(1000, mtext2_txt));

                                                // Assigning XData replaces this application's data
                                                // on the label with the rebuilt records.
                                                lbl.XData = resBufCf;
                                            }
                                        }
                                    }
                                }
                            }

                            // Patch path: the same seven-tag rule, with PATCHNAME as the name tag.
                            if (rvs == 7 && tagInfo[0, 0] == "PATCHNAME")
                            {

                                ObjectId blkRecId = selectedConnector.BlockTableRecord;
                                BlockTableRecord blkRec = tx.GetObject(blkRecId, OpenMode.ForWrite) as BlockTableRecord;
                                List<MTextData> blockNr = new List<MTextData>();

                                foreach (ObjectId entID in blkRec)
                                {
                                    if (entID.ObjectClass.Name != "AcDbMText")
                                        continue;
                                    MText text;
                                    if ((text = tx.GetObject(entID, OpenMode.ForWrite) as MText) != null)
                                    {
                                        var result = GetMTextData(text);
                                        blockNr.Add(result);
                                    }

                                }

                                // Here the block's insertion X, not the name attribute, is
                                // compared with the type attribute X to choose the direction.
                                if (selectedConnector.Position.X < attRef_Type.Position.X)
                                {
                                    blockNr = blockNr.OrderByDescending(x => x.X).ToList();
                                    rvs_F_R = "F";
                                    Point3d insertionPoint = selectedConnector.Position;
                                    selectedConnector.Erase();
                                    // Patches always use FlippedPatch regardless of the
                                    // definition's entity count.
                                    FlippedPatch flPatch = new FlippedPatch(tagInfo, blockNr, insertionPoint, rvs_F_R);

                                }
                                else
                                {
                                    blockNr = blockNr.OrderBy(x => x.X).ToList();
                                    rvs_F_R = "R";
                                    Point3d insertionPoint = selectedConnector.Position;
                                    selectedConnector.Erase();
                                    FlippedPatch flPatch = new FlippedPatch(tagInfo, blockNr, insertionPoint, rvs_F_R);

                                }

                                rvs = 0;

                                // Patch labels are always updated, with the same XData rewrite as
                                // the terminal path.
                                List<ObjectId> cableLabels = ChangeCableLabels.GetAllCableLabels("BELDAVIOMarkCablesReport", tagInfo, blockNr);
                                foreach (ObjectId lblId in cableLabels)
                                {
                                    MText lbl = (MText)tx.GetObject(lblId, OpenMode.ForWrite);
                                    ResultBuffer resBuf = lbl.GetXDataForApplication("BELDAVIOMarkCablesReport");
                                    if (resBuf != null)
                                    {
                                        Regex reg = new Regex("([a-zA-z0-9., -/\\\\]+)?([|])?");
                                        TypedValue tVal = resBuf.AsArray()[0];
                                        TypedValue tVal2 = resBuf.AsArray()[1];

                                        string mtext1_txt = resBuf.AsArray()[2].Value.ToString();
                                        MatchCollection match = reg.Matches(mtext1_txt);
                                        string Mtext1_insX = mtext1_txt.Split('|').ElementAt(0);
                                        string Mtext1_insY = mtext1_txt.Split('|').ElementAt(1);
                                        string Mtext_old = mtext1_txt.Split('|').ElementAt(2);
                                        string Mtext1_angle = mtext1_txt.Split('|').ElementAt(4);
                                        string Mtext1_width = mtext1_txt.Split('|').ElementAt(5);

                                        string mtext2_txt = resBuf.AsArray()[3].Value.ToString();
                                        MatchCollection match2 = reg.Matches(mtext2_txt);
                                        string Mtext2_insX = mtext2_txt.Split('|').ElementAt(0);
                                        string Mtext2_insY = mtext2_txt.Split('|').ElementAt(1);
                                        string Mtext_old2 = mtext2_txt.Split('|').ElementAt(2);
                                        string Mtext2_angle = mtext2_txt.Split('|').ElementAt(4);
                                        string Mtext2_width = mtext2_txt.Split('|').ElementAt(5);

                                        if (blockNr[0].Text + blockNr[1].Text == Mtext_old)
                                        {
                                            mtext1_txt = $"{Mtext1_insX}|{Mtext1_insY}|{blockNr[3].Text + blockNr[2].Text}||{Mtext1_angle}|{Mtext1_width}";
                                        }
                                        else if (blockNr[3].Text + blockNr[2].Text == Mtext_old)
                                        {
                                            mtext1_txt = $"{Mtext1_insX}|{Mtext1_insY}|{blockNr[0].Text + blockNr[1].Text}||{Mtext1_angle}|{Mtext1_width}";
                                        }
                                        else
                                            mtext1_txt = $"{Mtext1_insX}|{Mtext1_insY}|{Mtext_old}||{Mtext1_angle}|{Mtext1_width}";

                                        if (blockNr[0].Text + blockNr[1].Text == Mtext_old2)
                                        {
                                            mtext2_txt = $"{Mtext2_insX}|{Mtext2_insY}|{blockNr[3].Text + blockNr[2].Text}||{Mtext2_angle}|{Mtext2_width}";
                                        }
                                        else if (blockNr[3].Text + blockNr[2].Text == Mtext_old2)
                                        {
                                            mtext2_txt = $"{Mtext2_insX}|{Mtext2_insY}|{blockNr[0].Text + blockNr[1].Text}||{Mtext2_angle}|{Mtext2_width}";
                                        }
                                        else
                                            mtext2_txt = $"{Mtext2_insX}|{Mtext2_insY}|{Mtext_old2}||{Mtext2_angle}|{Mtext2_width}";

                                        using (ResultBuffer resBufCf = new ResultBuffer())
                                        {
                                            resBufCf.Add(new TypedValue(1001, tVal.Value.ToString()));
                                            resBufCf.Add(new TypedValue(1000, tVal2.Value.ToString()));

                                            resBufCf.Add(new TypedValue(1000, mtext1_txt));
                                            resBufCf.Add(new TypedValue(1000, mtext2_txt));

                                            lbl.XData = resBufCf;
                                        }
                                    }
                                }
                            }

                            // Connectors with exactly six matched tags are collected instead of
                            // flipped and reported after the loop.
                            if ((rvs == 6 && tagInfo[0, 0] == "TERMNAME") || (rvs == 6 && tagInfo[0, 0] == "PATCHNAME"))
                            {
                                notValidConnectors.Add(objId);
                            }

                        }

                        if (notValidConnectors.Count > 0)
                        {
                            // Reselects the skipped connectors so they are highlighted in the
                            // drawing before the alert appears.
                            doc.Editor.SetImpliedSelection(notValidConnectors.ToArray());
                            notValidConnectors.Clear();
                            Application.ShowAlertDialog("Selected connectors were made with the old version");
                        }

                        // One commit for all connectors: erasures and XData changes apply
                        // together, and an exception before this point leaves the transaction
                        // uncommitted when it is disposed.
                        tx.Commit();
                    }
                }
            }

        }

        public void _takeNeededXYZfromAttribute(AttributeReference attrib, double alignment_X, double position_X, double position_Y, AttributeReference attrib_this, bool rvs)
        {
            alignment_X = attrib.AlignmentPoint.X;
            position_X = attrib.Position.X;
            position_Y = attrib.Position.Y;
            attrib_this = attrib;
            rvs = true;
        }

        /// <summary>
        /// Copies the text and location X/Y into an MTextData; X is the sort key that sets the flip
        /// order.
        /// </summary>
        private MTextData GetMTextData(MText mText)
        {
            var res = new MTextData
            {
                Text = mText.Text,
                X = mText.Location.X,
                Y = mText.Location.Y
            };
            return res;
        }

        /// <summary>
        /// Writes the current attribute's tag into column j and its value into j+1 of row i, then
        /// counts the match. Every caller passes j=0 and sets attRef_temp first.
        /// </summary>
        private void GetTagData(int i, int j)
        {
            tagInfo[i, j] = attRef_temp.Tag.ToString();
            tagInfo[i, j + 1] = attRef_temp.TextString;
            rvs = rvs + 1;
        }

    }
}
