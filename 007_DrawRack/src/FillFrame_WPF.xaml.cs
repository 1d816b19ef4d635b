/*
 * Builds a frame picker dialog from the active drawing. Before the controls exist, it scans every
 * block table record for block references whose attributes include FRAMENAME and FRAMEVIEW, and
 * keeps each one as a CheckFrame. The list box shows the distinct frame names. Choosing a name
 * fills the row and slot combo boxes from that frame's ROWS and SLOTS, and Add closes the dialog
 * with DialogResult true. The caller then reads the choice through the public getters, which match
 * the selected name against CheckFrameList, so a list item must be selected before any of them is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using dbg = System.Diagnostics.Debug;
using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace DrawRack
{
    public partial class FF : Window
    {
        /// <summary>
        /// One entry per qualifying block reference, in block table order. The same frame name can
        /// appear several times, once for each view. The getters stop at the first matching entry,
        /// while the selection handler keeps the last match it finds.
        /// </summary>
        private List<CheckFrame> CheckFrameList = new List<CheckFrame>();
        /// <summary>
        /// Distinct frame names bound to the list box; filled once in the constructor.
        /// </summary>
        private List<string> fff = new List<string>();
        public FF()
        {
            // Reads the drawing only and touches no controls, so it can run before
            // InitializeComponent; with no active document the list stays empty.
            getListOfFramesViews();     // get List of Frames and Views from the drawing blocks

            InitializeComponent();

            // populate Frame List
            foreach (CheckFrame i in CheckFrameList)
            {
                fff.Add(i.Check_FrameName);

            }
            // Distinct keeps the first occurrence order: names A, B, A become A, B.
            fff = fff.Distinct().ToList();
            ListOfFrames_Listbox.ItemsSource = fff;

        }

        private void getListOfFramesViews()
        {
           
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acDb = acDoc.Database;
            HostApplicationServices hostApp = HostApplicationServices.Current;
            // A read-only transaction; nothing is opened for write.
            using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec;
                // Every block table record is scanned, including model space, layouts and block
                // definitions, so references nested inside other blocks are collected too.
                foreach (ObjectId acObjId in acBlkTbl)
                {
                    acBlkTblRec = acTrans.GetObject(acObjId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId acSSObjId in acBlkTblRec)
                    {
                        DBObject acEnt = acTrans.GetObject(acSSObjId, OpenMode.ForRead);
                        if (acEnt is BlockReference)
                        {
                            // Properties stay null unless the matching tag is present. If a ZwCAD
                            // exception stops the attribute loop, the values read so far are kept
                            // and still tested below.
                            CheckFrame aa = new CheckFrame();
                            try
                            {
                                BlockReference acBlkRef = (BlockReference)acEnt;
                                ObjectId acObjId2 = acBlkRef.ObjectId;
                                AttributeCollection attCol = acBlkRef.AttributeCollection;
                                foreach (ObjectId objId in attCol)
                                {
                                    AttributeReference attRef = (AttributeReference)acTrans.GetObject(objId, OpenMode.ForRead);
                                    // Tags are matched exactly and case-sensitively, unlike the
                                    // tag test in HUH_Slots.
                                    if (attRef.Tag.Equals("FRAMENAME"))
                                    { aa.Check_FrameName = attRef.TextString; }
                                    if (attRef.Tag.Equals("FRAMEVIEW"))
                                    { aa.Check_FrameView = attRef.TextString; }
                                    if (attRef.Tag.Equals("SLOTS"))
                                    { aa.Check_FrameSlots = attRef.TextString; }
                                    if (attRef.Tag.Equals("ROWS"))
                                    { aa.Check_FrameRows = attRef.TextString; }
                                    if (attRef.Tag.Equals("SA"))
                                    { aa.Check_FrameSA = attRef.TextString; }
                                    if (attRef.Tag.Equals("MODEL"))
                                    { aa.Check_FrameModel = attRef.TextString; }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {
                            }
                            // Only name and view are required. SLOTS, ROWS, SA and MODEL may
                            // remain null, and an empty string still passes this test.
                            if (aa.Check_FrameName != null && aa.Check_FrameView != null)
                            {
                                CheckFrameList.Add(aa);
                            }
                        }
                    }
                }
                acTrans.Commit();
            }
        }

        public string getSelectedFrame()
        {
            string returnThis = ListOfFrames_Listbox.SelectedItem.ToString();
            return returnThis;
        }

        /// <summary>
        /// Returns "" when no entry matches, and null when the matching entry had no MODEL
        /// attribute.
        /// </summary>
        public string getFrameModel()
        {
            string SelectedFrame = ListOfFrames_Listbox.SelectedItem.ToString();
            string returnThis = "";
            foreach (CheckFrame i in CheckFrameList)
            {
                if (i.Check_FrameName == SelectedFrame)
                {
                    returnThis = i.Check_FrameModel;
                    break;
                }
            }
            return returnThis;
        }

        /// <summary>
        /// Convert.ToInt16 turns a missing SLOTS value (null) into 0 and turns "12" into 12. A
        /// non-numeric text throws FormatException.
        /// </summary>
        public int getSelectedFrameSlots()
        {
            string SelectedFrame = ListOfFrames_Listbox.SelectedItem.ToString();
            int returnThis = 0;
            foreach (CheckFrame i in CheckFrameList)
            {
                if (i.Check_FrameName == SelectedFrame)
                {
                    returnThis = Convert.ToInt16(i.Check_FrameSlots);
                    break;
                }
            }
            return returnThis;
        }

        /// <summary>
        /// Same lookup as the slots getter, but reading ROWS.
        /// </summary>
        public int getSelectedFrameRows()
        {
            string SelectedFrame = ListOfFrames_Listbox.SelectedItem.ToString();
            int returnThis = 0;
            foreach (CheckFrame i in CheckFrameList)
            {
                if (i.Check_FrameName == SelectedFrame)
                {
                    returnThis = Convert.ToInt16(i.Check_FrameRows);
                    break;
                }
            }
            return returnThis;
        }

        /// <summary>
        /// Returns "" when no entry matches the selected name.
        /// </summary>
        public string getSelectedFrameSA()
        {
            string SelectedFrame = ListOfFrames_Listbox.SelectedItem.ToString();
            string returnThis = "";
            foreach (CheckFrame i in CheckFrameList)
            {
                if (i.Check_FrameName == SelectedFrame)
                {
                    returnThis = i.Check_FrameSA;
                    break;
                }
            }
            return returnThis;
        }

        /// <summary>
        /// Parses the combo box text, whose items are "1".."N"; empty text throws FormatException.
        /// </summary>
        public int getSelectedSlot()
        {
            int returnThis = Convert.ToInt32(CB_Slot.Text);
            return returnThis;
        }

        public int getSelectedRow()
        {
            int returnThis = Convert.ToInt32(CB_Row.Text);
            return returnThis;
        }

        /// <summary>
        /// With no active document the click does nothing and the dialog stays open.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            // Setting DialogResult to true is what the caller of ShowDialog receives as a
            // confirmed choice.
            DialogResult = (true);
            Close();
        }

        private void ListOfFrames_Listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing first keeps the previous frame's numbers out of the lists.
            CB_Row.Items.Clear();
            CB_Slot.Items.Clear();
            string SelectedFrame = ListOfFrames_Listbox.SelectedItem.ToString();
            // These stay 1 only if no entry matches. A matched entry without ROWS or SLOTS yields
            // 0, which leaves that combo box empty.
            int rowvalue = 1;
            int solvalue = 1;
            foreach (CheckFrame i in CheckFrameList)
            {
                if (i.Check_FrameName == SelectedFrame)
                {
                    // With ROWS "4" and SLOTS "10", the boxes receive "1".."4" and "1".."10".
                    rowvalue = Convert.ToInt16(i.Check_FrameRows);
                    solvalue = Convert.ToInt16(i.Check_FrameSlots);
                }
            }
            for (int rr = 1; rr <= rowvalue; rr++)
            {
                CB_Row.Items.Add(Convert.ToString(rr));
            }
            for (int ss = 1; ss <= solvalue; ss++)
            {
                CB_Slot.Items.Add(Convert.ToString(ss));
            }
            // Preselects 1 so getSelectedRow and getSelectedSlot have numeric text to parse.
            CB_Row.SelectedIndex = 0;
            CB_Slot.SelectedIndex = 0;
            // With an empty combo box there is nothing to pick, so Add is left as it was.
            // Add is never disabled again once enabled.
            if (CB_Row.Items.Count > 0 && CB_Slot.Items.Count > 0)
            {
                Add.IsEnabled = true;
            }
        }
    }
}
