/*
 * Lists the rack names found in block attributes of the active ZwCAD drawing and, for the rack the
 * user picks, builds a four-column table of that rack's devices, which the user drags into place
 * in model space. The constructor scans every block reference for RACKNAME or FRAMENAME attributes
 * to fill the list box. The button handler then runs a fixed pipeline: SelectAllBR gathers every
 * block reference, DistinctBR keeps those whose LOCATION starts with the rack name and whose
 * system name is new, and SortListOfDevice orders them by unit number. attrBR reads each block's
 * attributes into shared static fields, which feed four parallel lists that become table rows.
 * Because attrBR only overwrites fields for tags it finds, callers reset Sysname, Termname and
 * Patchname before each call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Windows;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Colors;
using raldadex.JIG;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace GetRackInfoFinal
{
    /// <summary>
    /// Windows Forms dialog with two groups: rack selection with table creation, and a button that
    /// hands over to the GetRackInfo_wpf window.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Static, so these values are shared by every Form1 instance. attrBR writes them and the
        /// click handler and DistinctBR read them back. Only TermType and WidthOfRack start as
        /// empty strings; the rest start as null.
        /// </summary>
        private static string Sysname, FullModel, Power, Location, Rackname, RackSize, Patchname, Patchsize, Termname, Termsize, TermType = "", PatchType, IP_addr, DepthOfRack, WidthOfRack = "", User;
        /// <summary>
        /// Block references collected by SelectAllBR, in the order the block table records and
        /// their entities are enumerated.
        /// </summary>
        private List<BlockReference> SelectedBR = new List<BlockReference>();
        /// <summary>
        /// System names already accepted by DistinctBR, so a second block with the same name is
        /// skipped. It is not cleared by the purge at the end of the click handler.
        /// </summary>
        private List<string> Sysnames = new List<string>();
        /// <summary>
        /// Position, Full_Model, System_names and Quantity are parallel lists: index i in each
        /// describes the same table row. They must be appended together and cleared together.
        /// </summary>
        private List<string> Position = new List<string>();
        private List<string> Full_Model = new List<string>();
        private List<string> System_names = new List<string>();
        private List<string> Quantity = new List<string>(); //for table
        private List<string> RackList = new List<string>();

        /// <summary>
        /// Filled by attrBR for every block it reads: tags containing "HARD" go to HardOptions, and
        /// other tags containing "OPTION" go to Options.
        /// </summary>
        private List<string> HardOptions = new List<string>();
        private List<string> Options = new List<string>();

        private List<string> List_Of_Connectors = new List<string>();
        private List<string> List_Of_Connectors_Num = new List<string>();
        private List<int> Connectors_Num = new List<int>();
        /// <summary>
        /// Result list built by DistinctBR; DistinctBR returns this same list object.
        /// </summary>
        private List<ObjectId> DistinctedBR_ID = new List<ObjectId>();
        /// <summary>
        /// Object ids matching SelectedBR one for one, since SelectAllBR adds to both in the same
        /// step.
        /// </summary>
        private List<ObjectId> SelectedBR_ID = new List<ObjectId>();

        private System.Windows.Forms.ListBox ListOfRacks_Listbox;
        private System.Windows.Forms.Button GetRackInfo;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button SelectEntitiesBTN;
        private System.Windows.Forms.GroupBox groupBox2;

        public Form1()
        {
            InitializeComponent();
            // Stays disabled until SetButton runs from a list selection change.
            GetRackInfo.Enabled = false;
            getListOfRacks();                   //Populate List of the racks present in the drawing
            // getListOfRacks keeps one entry per attribute, so the same rack appears once for each
            // of its blocks. Distinct removes the repeats before the alphabetical sort.
            List<string> ListForSort = RackList.Distinct().ToList();
            ListForSort.Sort();
            for (int i = 0; i < ListForSort.Count(); i++)
            {
                // Binding happens inside the loop, so with zero rack names the body never runs and
                // the list box gets no data source.
                ListOfRacks_Listbox.DataSource = ListForSort;
            }
        }

        private void GetRackInfo_Click(object sender, EventArgs e)
        {
            // The form is hidden rather than closed; the drag prompt below needs the drawing
            // window free for input.
            this.Hide();                            //Hide the list window

            // Fills SelectedBR_ID with block references from every block table record, not only
            // model space.
            SelectAllBR();

            String SelectedRack = "";               //Get the Rack that has been selected
            SelectedRack = ListOfRacks_Listbox.SelectedItem.ToString();

            // Keeps one block per system name whose LOCATION rack part equals the selected rack.
            List<ObjectId> DistinctList = DistinctBR(SelectedBR_ID, SelectedRack);
            // Reorders DistinctList in place so the highest unit number comes first.
            SortListOfDevice(DistinctList);

            //Collecting information from each BR selected
            try
            {
                for (int j = 0; j < DistinctList.Count(); j++)
                {
                    // Cleared for each block because attrBR leaves a field untouched when the
                    // block lacks that tag, which would otherwise carry the previous block's value
                    // into this row.
                    Sysname = ""; Termname = ""; Patchname = ""; Location = ""; FullModel = "";
                    attrBR(DistinctList.ElementAt(j));

                    //Change System name for panels
                    if (!Termname.Equals("")) { Sysname = Termname; FullModel = "Termination Panel"; }
                    // Checked after the termination name, so a block with both PATCHNAME and
                    // TERMNAME is labelled as a patch panel.
                    if (!Patchname.Equals("")) { Sysname = Patchname; FullModel = "Patch Panel"; }

                    Position.Add(Location);
                    System_names.Add(Sysname);
                    // Each system name appears only once after DistinctBR, so every row's quantity
                    // is 1.
                    Quantity.Add("1");
                    Full_Model.Add(FullModel);
                }
                // Returning here leaves the form hidden and no table is created.
                if (Position.Count == 0) { Information noDev = new Information("This Rack does not contain any devices"); noDev.ShowDialog(); return; }
            }
            catch (ArgumentNullException)
            {
                //No devices in the drawing error handle needed.
            }

            ///////////////////////
            /*  Creating a Table */
            ///////////////////////
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // Built in memory first; it only enters the drawing if the drag below ends with OK.
            ZwSoft.ZwCAD.DatabaseServices.Table tb = new ZwSoft.ZwCAD.DatabaseServices.Table();
            tb.TableStyle = acCurDb.Tablestyle;
            // One row per device; the header row is inserted later, after the data has been
            // written.
            tb.NumRows = Position.Count();
            tb.NumColumns = 4;

            // Applies the default row height and text height. Each cell's height is overridden to
            // 2.5 in the fill loop.
            tb.SetRowHeight(3.0);
            tb.SetTextHeight(2.0, 1);

            // Column order is location, system name, model, quantity, matching the data array
            // below.
            tb.SetColumnWidth(0, 65);
            tb.SetColumnWidth(1, 35);
            tb.SetColumnWidth(2, 100);
            tb.SetColumnWidth(3, 10);

            // Rows are copied from the four parallel lists. This relies on their having equal
            // lengths.
            string[,] data = new string[Position.Count(), 4];
            for (int i = 0; i < Position.Count(); i++)
            {
                data[i, 0] = Position.ElementAt(i).ToString();
                data[i, 1] = System_names.ElementAt(i).ToString();
                data[i, 2] = Full_Model.ElementAt(i).ToString();
                data[i, 3] = Quantity.ElementAt(i).ToString();
            }

            //Add each row to the table at their respective positions
            for (int i = 0; i < Position.Count(); i++)
                for (int j = 0; j < 4; j++)
                {
                    // Data is written at rows 0..n-1 here, before the header exists.
                    tb.SetTextHeight(i, j, 2.5);
                    tb.SetTextString(i, j, data[i, j]);
                    tb.SetAlignment(i, j, CellAlignment.MiddleCenter);
                }
            // Inserts one row of height 3.0 at index 0, pushing every device row down by one. The
            // device at data index i ends up at table row i+1.
            tb.InsertRows(0, 3.0, 1);
            tb.Cells[0, 0].TextString = SelectedRack;               //Add cell with Rack Header
            tb.Cells[0, 0].TextHeight = 2.5;                        // Header text height

            // The header row spans all four columns, so the rack name is centred across the table.
            CellRange range_Test = CellRange.Create(tb, 0, 0, 0, 3);
            tb.MergeCells(range_Test);

            Row row_test = tb.Rows[1];
            // Row 1 is now the first device row. If it came out merged, it is split back into
            // separate cells so its four values stay distinct.
            if (row_test.IsMerged == true)
            {
                tb.UnmergeCells(row_test);
            }

            //*****Finish Table******//

            tb.GenerateLayout();                                    //Recomputes the table block graphics using the current table style and properties.
            // The lock covers both the interactive drag and the model-space write.
            using (acDoc.LockDocument())
            {
                TableJig pl = new TableJig(tb);                     //Defines modal sampler for collecting table position

                // TableJig lets the user position the table. Any status other than OK discards the
                // table without adding it to the drawing.
                PromptResult pr = ed.Drag(pl);
                if (pr.Status == PromptStatus.OK)
                {
                    using (Transaction trans = acDoc.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = trans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        // The entity returned by the jig is the one appended and registered with
                        // the transaction, so the table lands where the drag ended.
                        btr.AppendEntity(pl.GetEntity());
                        trans.AddNewlyCreatedDBObject(pl.GetEntity(), true);

                        trans.Commit();
                    }
                }
            }

            //Purging all the lists for next run - or its too much work to remove each property individually
            PurgeList(Position);
            // Clearing these lists keeps a later click on the same form from adding rows on top of
            // this rack's rows.
            PurgeList(System_names);
            PurgeList(Quantity);
            PurgeList(Full_Model);
        }

        /*
         * method to collect the distinct list of rack from all the BRs information
         */
        private void getListOfRacks()
        {
            // Reads only; the transaction is committed purely to close it.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Walks every block table record, so attribute-bearing blocks nested inside other
                // block definitions are also counted.
                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in btr)
                    {
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                        if (obj is BlockReference)
                        {
                            try
                            {
                                BlockReference BR = obj as BlockReference;
                                AttributeCollection AttCol = BR.AttributeCollection;

                                foreach (ObjectId ID in AttCol)
                                {
                                    AttributeReference attRef = tr.GetObject(ID, OpenMode.ForRead) as AttributeReference;
                                    // Exact tag match on either tag name. Repeated names are kept
                                    // here and removed in the constructor.
                                    if ((attRef.Tag.Equals("RACKNAME")) || (attRef.Tag.Equals("FRAMENAME")))
                                    {
                                        RackList.Add(attRef.TextString);
                                    }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {
                                // For Sub-Blocks in Blocks...
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// In-place selection-style sort. For each i, counting down from the end, it compares item
        /// i with every j from 0 to i and swaps whenever item i's number is larger. This leaves the
        /// smallest number of 0..i at position i, so the list ends in descending order. For
        /// example, numbers [3, 7, 5] become [5, 7, 3] and then [7, 5, 3].
        /// </summary>
        private void SortListOfDevice(List<ObjectId> DistinctList)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            string Se = "", Se2 = "";
            for (int i = DistinctList.Count() - 1; i >= 0; i--)
            {
                for (int j = 0; j <= i; j++)
                {
                    Se = ""; Se2 = "";
                    // Both blocks are reopened in new read-only transactions on every comparison,
                    // so n devices cost about n² attribute reads.
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockReference br = (BlockReference)tr.GetObject(DistinctList.ElementAt(i), OpenMode.ForRead);
                        AttributeCollection attcol = br.AttributeCollection;
                        foreach (ObjectId id in attcol)
                        {
                            AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                            if (attRef.Tag.Equals("LOCATION")) { Se = attRef.TextString; }
                        }
                    }
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockReference br = (BlockReference)tr.GetObject(DistinctList.ElementAt(j), OpenMode.ForRead);
                        AttributeCollection attcol = br.AttributeCollection;
                        foreach (ObjectId id in attcol)
                        {
                            AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                            if (attRef.Tag.Equals("LOCATION")) { Se2 = attRef.TextString; }
                        }
                    }
                    // The LOCATION text is split on commas, then the second part on spaces, and
                    // its third token is used as the sort number. For example, "R1, U 7" gives " U
                    // 7", which splits to "", "U" and "7". A LOCATION with no comma, or with fewer
                    // than three space-separated tokens after it, gets an empty sort number.
                    string[] sec = Se.Split(',');
                    string[] sec2 = Se2.Split(',');
                    string firstSeg = sec.Length > 1 ? sec[1] : "";
                    string secondSeg = sec2.Length > 1 ? sec2[1] : "";

                    string[] newSec = firstSeg.Split(' ');
                    string[] newSec2 = secondSeg.Split(' ');
                    string num1 = newSec.Length > 2 ? newSec[2] : ""; string num2 = newSec2.Length > 2 ? newSec2[2] : "";
                    // A one-digit number is zero-padded so it compares correctly as text against
                    // two-digit numbers: "7" becomes "07", which sorts below "12".
                    if (num1.Length == 1) num1 = "0" + num1;
                    if (num2.Length == 1) num2 = "0" + num2;
                    // Compares up to 20 characters of the two number strings. A positive result
                    // means item i has the larger number. Equal numbers and empty strings produce
                    // no swap.
                    int weight = string.Compare(num1, 0, num2, 0, 20);
                    if (weight > 0)
                    {
                        // Swaps items i and j without an index swap, relying on j ≤ i. Trace with
                        // [a, b, c], i=2, j=0: removing c gives [a, b]; inserting a at 2 gives [a,
                        // b, a]; removing index 0 gives [b, a]; inserting c at 0 gives [c, b, a].
                        ObjectId temp = DistinctList.ElementAt(i);
                        DistinctList.RemoveAt(i);
                        DistinctList.Insert(i, DistinctList.ElementAt(j));
                        DistinctList.RemoveAt(j);
                        DistinctList.Insert(j, temp);
                    }
                }
            }
        }
        //method to select all the BRs in the Drawing
        private void SelectAllBR()
        {
            // Appends every block reference found in any block table record to SelectedBR and its
            // id to SelectedBR_ID.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in btr)
                    {
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                        if (obj is BlockReference)
                        {
                            try
                            {
                                BlockReference BR = obj as BlockReference;
                                SelectedBR.Add(BR);
                                SelectedBR_ID.Add(BR.ObjectId);
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /*
         * Method to get the distict BRs, takes the BR to be distineted and the Rack name as the input.
         * And returns all the BRs that are in the given rack
         */

        private List<ObjectId> DistinctBR(List<ObjectId> SelectedBR_ID, String SelectedRack)
        {
            // Each block is read twice, once through attrBR to get its system name and once here
            // for LOCATION.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            for (int i = 0; i < SelectedBR_ID.Count(); i++)
            {
                // Reset so a block without these tags does not inherit the previous block's names.
                Termname = ""; Patchname = ""; Sysname = "";
                // get system names to compare the BRs.
                attrBR(SelectedBR_ID.ElementAt(i));
                // Precedence is patch name, then termination name, then SYSNAME, matching the
                // order used in the click handler.
                if (!Termname.Equals("")) { Sysname = Termname; }
                if (!Patchname.Equals("")) { Sysname = Patchname; }

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockReference br = (BlockReference)tr.GetObject(SelectedBR_ID.ElementAt(i), OpenMode.ForRead);
                    AttributeCollection attcol = br.AttributeCollection;
                    foreach (ObjectId id in attcol)
                    {
                        AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;

                        if (attRef.Tag.Equals("LOCATION"))
                        {
                            Location = attRef.TextString;
                            // Only the text before the first comma is compared, exactly and
                            // including any spaces. For example, "R1, U 7" gives "R1", which
                            // matches the rack "R1" but not " R1". A LOCATION with no comma is
                            // compared whole.
                            string[] newSec = Location.Split(',');

                            string first = newSec[0];
                            // The first block with a given system name wins. Because Sysnames is a
                            // field, names accepted in an earlier call also block later matches.
                            if (first.Equals(SelectedRack) && !Sysnames.Contains(Sysname))
                            {
                                DistinctedBR_ID.Add(SelectedBR_ID.ElementAt(i));
                                Sysnames.Add(Sysname); //add BR sysname to list
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            // Returns the field itself, so the caller and DistinctedBR_ID share one list.
            return DistinctedBR_ID;
        }

        /////////////////////////
        // Methods to Use
        ////////////////////////

        // To get the selecteed rack name to use on.
        public string getSelectedRack()
        {
            // Returns the list box's current selection as text.
            String SelectedRack = ListOfRacks_Listbox.SelectedItem.ToString();

            return SelectedRack;
        }

        //Method to get all the connectors on the term panel: Sub methods DistinctTerm and TermConnectors
        private string TermConnectors(BlockReference Block)
        {
            String Type = "";

            return Type;
        }

        //Method to find all Distinct Patches -- Not in Use - Incomplete
        private List<BlockReference> DistinctPatch(List<BlockReference> SelectedBR)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Keeps the first block for each PATCHNAME value; blocks without a PATCHNAME tag are
            // left out. The local Sysnames hides the field of the same name, but the assignment
            // below writes to the static Sysname field.
            List<BlockReference> distinct = new List<BlockReference>();
            List<string> Sysnames = new List<string>();

            for (int i = 0; i < SelectedBR.Count(); i++)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    AttributeCollection attcol = SelectedBR.ElementAt(i).AttributeCollection;
                    foreach (ObjectId id in attcol)
                    {
                        AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;

                        if (attRef.Tag.Equals("PATCHNAME"))
                        {
                            Sysname = attRef.TextString;
                            // continue only moves on to the block's next attribute; no other tags
                            // are checked for PATCHNAME anyway.
                            if (Sysnames.Contains(Sysname)) continue;
                            Sysnames.Add(Sysname);

                            distinct.Add(SelectedBR.ElementAt(i));
                        }
                    }
                    tr.Commit();
                }
            }

            return distinct;
        }

        //Method to find all Distinct Termination Panels
        private List<BlockReference> DistinctTerm(List<BlockReference> SelectedBR)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Same scheme as DistinctPatch, keyed on TERMNAME: the first block per name is kept
            // and blocks without the tag are left out.
            List<BlockReference> distinct = new List<BlockReference>();
            List<string> Sysnames = new List<string>();

            for (int i = 0; i < SelectedBR.Count(); i++) //Distincted Patch and Terminations
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    AttributeCollection attcol = SelectedBR.ElementAt(i).AttributeCollection;
                    foreach (ObjectId id in attcol)
                    {
                        AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;

                        if (attRef.Tag.Equals("TERMNAME"))
                        {
                            Sysname = attRef.TextString;
                            if (Sysnames.Contains(Sysname)) continue;
                            Sysnames.Add(Sysname);
                            distinct.Add(SelectedBR.ElementAt(i));
                        }
                    }
                    tr.Commit();
                }
            }
            return distinct;
        }

        //Method to find get the type of Termination panels from its attribute
        private String TermTypeString(BlockReference TermPanel, String TypeString)
        {
            // Returns the last FULL DESCRIPTION value found on the block, or TypeString unchanged
            // if the block has none.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                AttributeCollection attcol = TermPanel.AttributeCollection;
                foreach (ObjectId id in attcol)
                {
                    AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (attRef.Tag.Equals("FULL DESCRIPTION")) //SYS TYPE holds the Num - FULL DESCRIPTION contains details
                    {
                        TypeString = attRef.TextString;
                    }
                }
                tr.Commit();
            }
            return TypeString;
        }


        //Method to collect all the attributes from a given BR ID
        private void attrBR(ObjectId br_ObId)
        {
            // Reads every attribute of one block into the static fields. Matching is by substring,
            // so a tag such as "SYS TYPE" sets PatchType and "HARD OPTION 1" goes to HardOptions
            // only. A tag can satisfy several checks, and a later attribute overwrites an earlier
            // one.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference BlockRef = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);
                AttributeCollection attcol = BlockRef.AttributeCollection;
                foreach (ObjectId id in attcol)
                {
                    AttributeReference attRef = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;

                    if (attRef.Tag.Equals("SYSNAME")) { Sysname = attRef.TextString; }
                    if (attRef.Tag.Equals("MODEL")) { FullModel = attRef.TextString; }
                    // These two lists grow with each call and are never reset by attrBR.
                    if (attRef.Tag.Contains("HARD")) HardOptions.Add(attRef.TextString);
                    if (attRef.Tag.Contains("OPTION") && (!attRef.Tag.Contains("HARD"))) Options.Add(attRef.TextString);
                    if (attRef.Tag.Contains("POWER")) { Power = attRef.TextString; }
                    if (attRef.Tag.Contains("LOCATION")) { Location = attRef.TextString; }
                    if (attRef.Tag.Contains("IP")) { IP_addr = attRef.TextString; }
                    if (attRef.Tag.Contains("RACKNAME")) { Rackname = attRef.TextString; }
                    if (attRef.Tag.Contains("SIZE")) { RackSize = attRef.TextString; }
                    if (attRef.Tag.Contains("DEPTH")) { DepthOfRack = attRef.TextString; }
                    if (attRef.Tag.Contains("TERMNAME")) { Termname = attRef.TextString; }
                    if (attRef.Tag.Contains("TYPE")) { PatchType = attRef.TextString; }
                    if (attRef.Tag.Contains("PATCHNAME")) { Patchname = attRef.TextString; }
                    if (attRef.Tag.Contains("QUANTITY")) { Patchsize = attRef.TextString; }
                    if (attRef.Tag.Contains("USER")) { User = attRef.TextString; }
                    if (attRef.Tag.Contains("WIDTH"))
                    {
                        WidthOfRack = attRef.TextString;
                        // The widths 483 and 254 are replaced with 19-inch and 10-inch labels; any
                        // other width string is kept as read.
                        if (WidthOfRack.Equals("483")) WidthOfRack = "19 inches";
                        if (WidthOfRack.Equals("254")) WidthOfRack = "10 inches";
                    }
                }
                tr.Commit();
            }
        }

        /*
         * 
         * method to clear any list passed to it. Purging saves memory and its tidy to purge after each use.
         */
        private void PurgeList(List<string> list)
        {
            // Empties the list in place, so every holder of the same list object sees it cleared.
            list.RemoveRange(0, list.Count());
        }

        /*
         * Method to purge any unused blocks from the drawing. This will remove a lot of empty and ununsed definations
         */
        public void ClearUnrefedBlocks()
        {
            // Erases block definitions that have no block references.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())                       // Start transaction
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;    // Get block table from drawing

                foreach (ObjectId btrId in bt)                                                      // Check each block in the block table
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;
                    // Layout records such as model space and paper space are never erased, even
                    // with zero references.
                    if (btr.GetBlockReferenceIds(false, false).Count == 0 && !btr.IsLayout)         // If block table record has 0 count and was NOT from a layour
                    {
                        // Erase the block...
                        btr.Erase();
                    }
                }
                tr.Commit();                                                                        //Commit the transaction after checking all BRs
            }
        }

        private void ListOfRacks_Listbox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetButton();
        }

        private void SetButton()
        {
            // Enabled whenever the list holds any items.
            GetRackInfo.Enabled = ListOfRacks_Listbox.Items.Count > 0;
        }
        private void SelectEntitiesBTN_Click(object sender, EventArgs e)
        {
            // This window is closed first, and the GetRackInfo_wpf window is then shown modelessly.
            Close();
            GetRackInfo_wpf t = new GetRackInfo_wpf();
            t.Show();
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components when called from Dispose, then lets the base
            // form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ListOfRacks_Listbox = new System.Windows.Forms.ListBox();
            this.GetRackInfo = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SelectEntitiesBTN = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListOfRacks_Listbox
            // 
            this.ListOfRacks_Listbox.FormattingEnabled = true;
            this.ListOfRacks_Listbox.Location = new System.Drawing.Point(21, 34);
            this.ListOfRacks_Listbox.Name = "ListOfRacks_Listbox";
            this.ListOfRacks_Listbox.Size = new System.Drawing.Size(244, 329);
            this.ListOfRacks_Listbox.TabIndex = 0;
            this.ListOfRacks_Listbox.SelectedIndexChanged += new System.EventHandler(this.ListOfRacks_Listbox_SelectedIndexChanged);
            // 
            // GetRackInfo
            // 
            this.GetRackInfo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.GetRackInfo.Location = new System.Drawing.Point(21, 380);
            this.GetRackInfo.Name = "GetRackInfo";
            this.GetRackInfo.Size = new System.Drawing.Size(244, 35);
            this.GetRackInfo.TabIndex = 1;
            this.GetRackInfo.Text = "Get Selected Rack Info";
            this.GetRackInfo.UseVisualStyleBackColor = true;
            this.GetRackInfo.Click += new System.EventHandler(this.GetRackInfo_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ListOfRacks_Listbox);
            this.groupBox1.Controls.Add(this.GetRackInfo);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(286, 434);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Get Rack Info";
            // 
            // SelectEntitiesBTN
            // 
            this.SelectEntitiesBTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.SelectEntitiesBTN.Location = new System.Drawing.Point(21, 39);
            this.SelectEntitiesBTN.Name = "SelectEntitiesBTN";
            this.SelectEntitiesBTN.Size = new System.Drawing.Size(244, 35);
            this.SelectEntitiesBTN.TabIndex = 3;
            this.SelectEntitiesBTN.Text = "Select Devices";
            this.SelectEntitiesBTN.UseVisualStyleBackColor = true;
            this.SelectEntitiesBTN.Click += new System.EventHandler(this.SelectEntitiesBTN_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.SelectEntitiesBTN);
            this.groupBox2.Location = new System.Drawing.Point(12, 453);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(286, 96);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Get Info from Drawing";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(306, 561);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(322, 600);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(322, 600);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GALRIRIO. Get Rack Info / Get Info from Drawing";
            this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
