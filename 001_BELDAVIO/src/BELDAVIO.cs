/*
 * Drives a device-placement form for ZwCAD drawings. Picking a manufacturer file fills the group
 * list, picking a group or typing a search fills the model list, and selecting a model loads it
 * through SQLite.GetDeviceInfo into _previewDevice, which panel1_Paint draws as a preview. "Add to
 * drawing" reloads the same model into _dv, runs the optional sysname, hard-option and soft-option
 * dialogs, and builds and inserts a block whose connector rows come from the IN/OUT strings. The
 * signal-type checkboxes feed _typeOfSignal and _filterType, which both the preview and the
 * inserted block use to drop connectors of unchecked types. Several statics (Database, Table,
 * manufacturer, height, full_power) carry state between these handlers, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using BELDAVIO.Additional;
using ChangeFilters;
using ZwSoft.ZwCAD.GraphicsInterface;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using DataTable = System.Data.DataTable;

namespace BELDAVIO
{
    public partial class BELDAVIO : Form
    {
        /// <summary>
        /// Set while "Select All" changes every filter checkbox, so the per-checkbox handlers skip
        /// their own redraw and one redraw runs at the end.
        /// </summary>
        private bool _allFilters = false;
        private bool _expandedView = false;
        /// <summary>
        /// Extra downward offset for the attributes placed under the block; Add_Click sets it to 0
        /// for square block forms, and it starts at 0.
        /// </summary>
        private double _formConstant = 0;
        /// <summary>
        /// Preview frame height in pixels, set by DrawBlockOnCanvas and read by panel1_Paint for
        /// the rectangle and the power label.
        /// </summary>
        private int _canvasDeviceHeight = 0;
        /// <summary>
        /// Splits a connector string into entries. For an entry such as "LAN:2_RJ45(Port\" group 2
        /// is "LAN" (text before the colon), group 4 is "2" (the count), group 6 is "RJ45" (text up
        /// to the opening parenthesis) and group 10 is "Port" (text after it up to a backslash).
        /// </summary>
        private Regex _connectorsRegex = new Regex($@"((.[^:]+)(:)(\d+)(_)((^$)|([^(]*))?([(])(.[^\\]+)?([\\])?)");

        private static string fullstring;
        private static string Table;
        private static string search;
        /// <summary>
        /// Block height in drawing units, written by BlockHeight before the border is drawn and
        /// then used by CreateBlock to place the attributes below the block.
        /// </summary>
        private static int height;
        private static string fullname;
        private static string Description;
        private static int temps;
        private static string manufacturer;
        private static string model;
        private static string Database;
        private static string comment;
        private static string man;
        private static string m;

        // Used in graphical designation of connectors.
        private string _filterType = "Full";
        /// <summary>
        /// Layer codes of the checked filters, rebuilt by GetSelectedTypes; GetConnectors keeps
        /// only connectors whose layer is in this list when the filter type is "Chosen".
        /// </summary>
        private List<string> _typeOfSignal = new List<string>();
        //===========
        private static MyBlockJig blockJig;

        private List<int> position_chosen = new List<int>();
        private List<int> height_list = new List<int>();
        /// <summary>
        /// Half the block width in drawing units: the border runs from -length to +length on X and
        /// connector stubs start at these edges.
        /// </summary>
        private static double length = 16;
        /// <summary>
        /// Extra power taken from the hard-options step; CreateBlock adds it to the device power in
        /// the POWER attribute and then resets it to 0.
        /// </summary>
        private static double full_power = 0;
        private static int add_count = 0;
        private static int height_chosen;

        /// <summary>
        /// Device being inserted into the drawing; its INs, OUTs and Model may be replaced by the
        /// hard-options step before the block is built.
        /// </summary>
        Additional.Device _dv = new Additional.Device();
        /// <summary>
        /// Device shown in the preview panel, loaded on every list selection independently of _dv.
        /// </summary>
        Additional.Device _previewDevice = new Additional.Device();

        /// <summary>
        /// Builds the form, lists each .xml file in the shared library folder as a manufacturer,
        /// restores the preview width and selects the first manufacturer.
        /// </summary>
        public BELDAVIO()
        {
            InitializeComponent();
            Add.Enabled = false;
            Unique_Checkbox.Checked = true;
            // Each .xml file here is opened as an SQLite database by the other handlers, and its
            // file name (without extension) is both the manufacturer and the database name.
            string[] filePaths = Directory.GetFiles(@"C:\\Users\\Public\\SharedLibrary", "*.xml");
            foreach (string file in filePaths)
            {
                if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(file)))
                {
                    continue;
                }
                comboBox2.Items.Add(Path.GetFileNameWithoutExtension(file));
            }

            // Applies the stored BlockPreview setting so the form opens with the preview either
            // shown or hidden.
            SetWidthOfBELDAVIO();
            try
            {
                // Selecting index 0 fires comboBox2_SelectedIndexChanged, which loads the groups;
                // when no file was found this throws and the empty catch leaves the lists empty.
                comboBox2.SelectedIndex = 0;
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Fills the group combo with the names of the database's tables, leaving out the SQLite
        /// sequence table and the option, backup and Full_Table tables.
        /// </summary>
        private void FillDataCombo(string Database)
        {
            using (SQLiteConnection connection = new SQLiteConnection($@"Data Source=C:\Users\Public\SharedLibrary\{Database}.xml;Version=3"))
            {
                connection.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(@"SELECT name  FROM sqlite_master WHERE type='table' AND name IS NOT 'sqlite_sequence' AND name IS NOT 'Options' AND name IS NOT 'Options_Hard' AND name IS NOT 'Full_Table' AND name IS NOT 'Options_Backup' AND name IS NOT 'OptionsHard_Backup' ORDER BY name", connection))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    comboBox1.DisplayMember = "name";
                    // Binding a new data source changes the selection, which in turn runs
                    // comboBox1_SelectedIndexChanged and loads that group's models.
                    comboBox1.DataSource = table;
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Inserts the selected model: loads it from Full_Table, optionally asks for a unique
        /// sysname, reads the filters and hands over to CreateBlock; the form stays hidden while
        /// the user works in the drawing.
        /// </summary>
        private void Add_Click(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Without an active drawing there is nowhere to insert, so nothing happens.
            if (doc == null)
            {
                return;
            }
            try
            {
                _typeOfSignal.Clear();
                // The form is hidden so the user can drag the block in the drawing; every exit
                // path below calls Show again, including the catch.
                Hide();

                AutoCADLayers.AddLayers();

                DataRowView dr = (DataRowView)listBox1.SelectedItem;
                string model = dr["Model"].ToString();

                // Searching for full device
                _dv = SQLite.GetDeviceInfo(Database, "Full_Table", manufacturer, model);

                // With "Check Sysname" ticked, a dialog edits the sysname; anything but OK cancels
                // the insert before any block is created.
                if (Unique_Checkbox.Checked)
                {
                    var _checkName = new CheckUniqueName(_dv.Sysname);
                    _checkName.ShowDialog();

                    if (_checkName.DialogResult != DialogResult.OK)
                    {
                        Show();
                        return;
                    }

                    _dv.Sysname = _checkName.ReturnSysname();
                }

                if (_dv.BlockForm.Contains("Square")) _formConstant = 0;

                // Analyses Filters
                GetSelectedTypes();

                // Block drawing
                if (_typeOfSignal.Count() == 0)
                {
                    // No checked filters means every connector is drawn; otherwise only those
                    // whose layer matches a checked type.
                    CreateBlock(_dv.FullName, "Full");
                }
                else
                {
                    CreateBlock(_dv.FullName, "Chosen");
                }

                Show();
            }
            catch (Exception)
            {
                // Any failure during selection, dialogs or drawing only brings the form back; the
                // error is dropped.
                Show();
            }

        }

        /// <summary>
        /// Rebuilds _typeOfSignal from the fourteen filter checkboxes; each code must equal the
        /// layer prefix used in the connector strings for the "Chosen" filter to keep it.
        /// </summary>
        private void GetSelectedTypes()
        {
            _typeOfSignal.Clear();
            if (Video.Checked)
            {
                _typeOfSignal.Add("VideoD");
            }
            if (Audio.Checked)
            {
                _typeOfSignal.Add("AudioD");
            }
            if (VideoAnalog.Checked)
            {
                _typeOfSignal.Add("VideoA");
            }
            if (AudioAnalog.Checked)
            {
                _typeOfSignal.Add("AudioA");
            }
            if (Network.Checked)
            {
                _typeOfSignal.Add("LAN");
            }
            if (Control.Checked)
            {
                _typeOfSignal.Add("CTRL");
            }
            if (Sync.Checked)
            {
                _typeOfSignal.Add("Sync");
            }
            if (Fiber.Checked)
            {
                _typeOfSignal.Add("Fibre");
            }
            if (PowerSupply.Checked)
            {
                _typeOfSignal.Add("PWR");
            }
            if (Data.Checked)
            {
                _typeOfSignal.Add("Data");
            }
            if (PoE.Checked)
            {
                _typeOfSignal.Add("PoE");
            }
            if (RF.Checked)
            {
                _typeOfSignal.Add("RF");
            }
            if (Hybrid.Checked)
            {
                _typeOfSignal.Add("Hybrid");
            }
            if (Intercom.Checked)
            {
                _typeOfSignal.Add("Intercom");
            }
        }

        /// <summary>
        /// Loads the selected model into the preview, shows its comment and redraws the canvas,
        /// enabling Add only when a model is actually selected and loads without error.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.Items.Count == 0)
                Add.Enabled = false;
            else
            {
                Add.Enabled = true;
            }
            try
            {
                try
                {
                    DataRowView dr = (DataRowView)listBox1.SelectedItem;
                    string model = dr["Model"].ToString();
                    _previewDevice = SQLite.GetDeviceInfo(Database, "Full_Table", manufacturer, model);
                    textBox4.Text = _previewDevice.Comment;
                    // DrawBlockOnCanvas also re-reads the filters, so the preview respects the
                    // current checkboxes.
                    DrawBlockOnCanvas();
                }
                catch (Exception)
                {
                    // A failed load or cast of the selected row leaves the preview unchanged but
                    // blocks the Add button.
                    Add.Enabled = false;
                }
            }

            finally
            {
                // Runs after both outcomes: an empty selection, such as after a list rebind,
                // always disables Add.
                if (listBox1.SelectedIndex == -1)
                {
                    Add.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Sizes the preview panel from the connector count and forces a repaint. Example: 3 inputs
        /// and 5 outputs give 5 * 20 + 80 = 180 pixels for the frame and a 280-pixel panel.
        /// </summary>
        private void DrawBlockOnCanvas()
        {
            _typeOfSignal.Clear();
            GetSelectedTypes();

            List<Connector> lIn = GetConnectors(_previewDevice.INs, _filterType);
            List<Connector> lOut = GetConnectors(_previewDevice.OUTs, _filterType);

            int quantityOfInConnectors = lIn.Sum(x => Convert.ToInt32(x.Quantity));
            int quantityOfOutConnectors = lOut.Sum(x => Convert.ToInt32(x.Quantity));

            _canvasDeviceHeight = quantityOfInConnectors < quantityOfOutConnectors
                ? quantityOfOutConnectors * 20 + 80
                : quantityOfInConnectors * 20 + 80;

            panel1.Height = _canvasDeviceHeight + 100;
            // Removing each handler before adding it keeps exactly one subscription, however often
            // this method runs.
            panel1.Paint -= new PaintEventHandler(panel1_Paint);
            panel1.Paint += new PaintEventHandler(panel1_Paint);
            panel1.Scroll -= new ScrollEventHandler(panel1_Scroll);
            panel1.Scroll += new ScrollEventHandler(panel1_Scroll);
            panel1.Refresh();
        }

        /// <summary>
        /// Turns a connector string into Connector objects, one per regex match; an entry's count
        /// stays as text and is summed by callers. No match yields an empty list.
        /// </summary>
        private List<Connector> GetConnectors(string connectors, string filterType)
        {
            List<Connector> list = new List<Connector>();

            if (_connectorsRegex.IsMatch(connectors))
            {
                MatchCollection x = _connectorsRegex.Matches(connectors);

                foreach (Match match in x)
                {
                    // The match text is matched again to read its numbered groups for this one
                    // entry.
                    Match m = _connectorsRegex.Match(match.Value); // Getting info about connector

                    Connector conn = new Connector();
                    conn.Layer = m.Groups[2].Value; // Layer is group 2
                    conn.Quantity = m.Groups[4].Value; // Amount is group 4
                    conn.ConnectorInfo = m.Groups[6].Value; // Connector is group 6
                    conn.Description = m.Groups[10].Value; // Description is group 10

                    if (filterType == "Full")
                    {
                        list.Add(conn);
                    }
                    else
                    {
                        // In "Chosen" mode a connector whose layer is not in _typeOfSignal is left
                        // out, so with no types checked nothing would remain; the callers use
                        // "Full" in that case.
                        if (_typeOfSignal.Contains(conn.Layer))
                            list.Add(conn);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Also wired to VisibleChanged. An empty box reloads all models of the current group; any
        /// other text searches every model in Full_Table.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // With empty text the LIKE pattern is "%%", which matches every non-null model of the
            // current group table.
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection($@"Data Source=C:\Users\Public\SharedLibrary\{Database}.xml;Version=3"))
                    {
                        connection.Open();
                        // The table name is quoted and any apostrophe in it doubled, while the
                        // search text goes in as a parameter.
                        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter($"SELECT Model" +
                            $" FROM '{Table?.Replace("'", "''")}' WHERE upper(Model) LIKE @search ORDER BY Model", connection))
                        {
                            adapter.SelectCommand.Parameters.AddWithValue("@search", $"%{textBox1.Text.ToUpper()}%");
                            DataTable table = new DataTable();
                            adapter.Fill(table);
                            listBox1.DisplayMember = "Model";
                            listBox1.DataSource = table;
                        }
                        connection.Close();
                    }
                }
                catch (Exception)
                {
                }
                // Clearing the selection makes listBox1_SelectedIndexChanged disable Add until the
                // user picks a model.
                listBox1.SelectedIndex = -1;
            }
            else
            {
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection($@"Data Source=C:\Users\Public\SharedLibrary\{Database}.xml;Version=3"))
                    {
                        connection.Open();
                        // Both sides are upper-cased, so the search ignores case; e.g. "rj"
                        // matches a model "XRJ-100".
                        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter($"SELECT Model" +
                            $" FROM Full_Table WHERE upper(Model) LIKE @search ORDER BY Model", connection))
                        {
                            adapter.SelectCommand.Parameters.AddWithValue("@search", $"%{textBox1.Text.ToUpper()}%");
                            DataTable table = new DataTable();
                            adapter.Fill(table);
                            listBox1.DisplayMember = "Model";
                            listBox1.DataSource = table;
                        }
                        connection.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Lists every row of the current group as "Manufacturer Model" text, keeping Model as a
        /// column so Add_Click can still read it.
        /// </summary>
        private void ConnectToSQL_Click(object sender, EventArgs e)
        {
            Table = comboBox1.Text;
            using (SQLiteConnection connection = new SQLiteConnection($@"Data Source=C:\Users\Public\SharedLibrary\{Database}.xml;Version=3"))
            {
                connection.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter($"select Manufacturer || ' ' || Model as FullDevice, Model from '{Table.Replace("'", "''")}' ORDER BY Manufacturer", connection))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    listBox1.DisplayMember = "FullDevice";
                    listBox1.DataSource = table;
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Remembers the chosen group in Table and lists its models, then enables Add only if the
        /// group has any rows.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            Table = comboBox1.Text;
            using (SQLiteConnection connection = new SQLiteConnection($@"Data Source=C:\Users\Public\SharedLibrary\{Database}.xml;Version=3"))
            {
                connection.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter($"select Model from '{Table.Replace("'", "''")}' ORDER BY Model", connection))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    listBox1.DisplayMember = "Model";
                    listBox1.DataSource = table;
                }
                connection.Close();
            }

            if (listBox1.Items.Count == 0)
                Add.Enabled = false;
            else
            {
                Add.Enabled = true;
            }
        }

        /// <summary>
        /// Searches Full_Table with the text in the static search field, the same way the text box
        /// search does.
        /// </summary>
        private void Find_Click(object sender, EventArgs e)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection($@"Data Source=C:\Users\Public\SharedLibrary\{Database}.xml;Version=3"))
                {
                    connection.Open();
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter($"SELECT Model" +
                        $" from Full_Table WHERE upper(Model) LIKE @search ORDER BY Model", connection))
                    {
                        adapter.SelectCommand.Parameters.AddWithValue("@search", $"%{search.ToUpper()}%");
                        DataTable table = new DataTable();
                        adapter.Fill(table);
                        listBox1.DisplayMember = "Model";
                        listBox1.DataSource = table;
                    }
                    connection.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates a new block definition for the device, lets the user drag it into place and, on
        /// OK, inserts a reference in model space with sysname, comment, IP, model, hard-option,
        /// power and user attributes.
        /// </summary>
        public void CreateBlock(string block_name, string filterType)
        {
            //Document creating
            using (DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The document is locked before this check, through the same MdiActiveDocument
                // property.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                {
                    return;
                }
                Database db = doc.Database;
                Editor ed = doc.Editor;

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    //Block table
                    BlockTable acblkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    // The name is made free in the block table and stripped of special characters
                    // before it becomes the block record name.
                    string blockName = NamesAndSymbols.GetBlockNameForInserting(acblkTbl, block_name);
                    BlockTableRecord btr = new BlockTableRecord();
                    string acadBlockName = NamesAndSymbols.RemoveSpecialCharacters(blockName);
                    btr.Name = acadBlockName;
                    //Redraw
                    acblkTbl.UpgradeOpen();
                    Application.UpdateScreen();

                    // The record must be in the block table and the transaction before entities
                    // can be appended to it.
                    ObjectId btrId = acblkTbl.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);

                    //BTR add
                    DBObjectCollection ents = BlockEntities(length, btrId, filterType);
                    foreach (Entity ent in ents)
                    {
                        btr.AppendEntity(ent);
                        btr.Explodable = true;
                        tr.AddNewlyCreatedDBObject(ent, true);
                    }

                    //Block insert
                    blockJig = new MyBlockJig();

                    Point3d block_position;
                    // The jig previews the new definition under the cursor and returns the picked
                    // point in block_position.
                    PromptResult res = blockJig.DragMe(btr.ObjectId, out block_position);

                    // Only a confirmed drag inserts a reference; cancelling skips all attributes.
                    if (res.Status == PromptStatus.OK)
                    {

                        BlockTableRecord space = (BlockTableRecord)tr.GetObject(acblkTbl[BlockTableRecord.ModelSpace],
                                OpenMode.ForWrite);

                        // Inserted at the picked point in the model space block record, with
                        // millimetre units.
                        BlockReference br = new BlockReference(block_position, btrId); //Vector position in which block is inserted
                        space.AppendEntity(br);
                        br.BlockUnit = UnitsValue.Millimeters;
                        tr.AddNewlyCreatedDBObject(br, true);

                        //Sysname adding
                        AttributeDefinition attsyse7 = new AttributeDefinition();
                        AttributeAdd attadd2syse7 = new AttributeAdd(attsyse7, 2.5, "SYSNAME", _dv.Sysname, "Device_Sysname", new Point3d(0, 3, 0), false, btr, tr, br);
                        //Comment
                        AttributeDefinition attsyse20 = new AttributeDefinition();
                        // The lower attributes sit relative to the block bottom: with height 28
                        // the comment goes at y -29, the IP at -32 and the model at -39, each
                        // shifted further down by _formConstant.
                        AttributeAdd attadd2syse20 = new AttributeAdd(attsyse20, 2, "LOCATION", "COMM1", "Comment", new Point3d(0, -height - 1 - _formConstant, 0), false, btr, tr, br);
                        //IP
                        AttributeDefinition attsyse33 = new AttributeDefinition();
                        AttributeAdd attadd2syse33 = new AttributeAdd(attsyse33, 2, "IP", "", "Comment", new Point3d(0, -height - 4 - _formConstant, 0), false, btr, tr, br);

                        //Model
                        AttributeDefinition attsyse3 = new AttributeDefinition();
                        AttributeAdd attadd2syse3 = new AttributeAdd(attsyse3, 2, "MODEL", comboBox2.SelectedItem.ToString() + " " + _dv.Model, "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);

                        //List of Hard Options
                        List<string> list = ToList.getList();
                        // Each hard option picked earlier becomes an attribute "HARD OPTION 1",
                        // "HARD OPTION 2" and so on, all placed at the same offset as the model.
                        for (int i = 0; i < list.Count; i++)
                        {
                            AttributeDefinition attsyseoptions11 = new AttributeDefinition();
                            AttributeAdd attadd2syseoptions11 = new AttributeAdd(attsyseoptions11, 2, "HARD OPTION " + (i + 1), list.ElementAt(i), "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);
                        }
                        // The soft-options dialog receives this transaction and the new reference,
                        // so what it adds becomes part of this insert.
                        if (_dv.SoftOptions.Contains("Yes"))
                        {
                            // Soft Options enabled, open Soft Options window
                            Options_form(manufacturer, model, btr, tr, br, Database);
                        }

                        //Power
                        AttributeDefinition attsyse31 = new AttributeDefinition();
                        // Device power plus the power added by hard options, e.g. 40 and 12 give
                        // "52 W".
                        AttributeAdd attadd2syse31 = new AttributeAdd(attsyse31, 2, "POWER", (_dv.Power + full_power).ToString() + " W", "Comment", new Point3d(0, -height + 2.5 - _formConstant, 0), false, btr, tr, br);
                        // Reset here so the next insert does not inherit this device's option
                        // power.
                        full_power = 0; 

                        //User
                        AttributeDefinition attsyse25 = new AttributeDefinition();
                        AttributeAdd attadd2syse25 = new AttributeAdd(attsyse25, 2, "USER", _dv.User, "Comment", new Point3d(0, -height - 2 - _formConstant, 0), true, btr, tr, br);

                        // The shared hard-option list is emptied so its entries do not reach the
                        // next block.
                        list.RemoveRange(0, list.Count());
                        ToList.purgeList();
                    }
                    else
                    {
                        // Nothing was placed, so drop this device's option power and hard options.
                        full_power = 0;
                        ToList.purgeList();
                    }
                    // Commit runs in both branches, so the block definition created above stays in
                    // the drawing even when the drag is cancelled.
                    tr.Commit();
                }
            }
        }

        //Block entities
        private DBObjectCollection BlockEntities(double length, ObjectId btrId, string filterType)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            DBObjectCollection ents = new DBObjectCollection();

            // When the device has hard options, their dialog runs first and its results replace
            // the connector strings and supply the extra power, so the block is built from the
            // modified connectors.
            if (_dv.HardOptions.Contains("Yes"))
            {
                Hard_Options(manufacturer, model, Database, _dv.INs, _dv.OUTs);
                _dv.INs = Change_In_Out.getConn_In();
                _dv.OUTs = Change_In_Out.getConn_Out();
                full_power = ChangeVariable.getValueDouble();
            }

            // The same filter that CreateBlock was given decides which connectors become rows.
            List<Connector> listIns = GetConnectors(_dv.INs, filterType);
            List<Connector> listOuts = GetConnectors(_dv.OUTs, filterType);

            // Sets the static height before the border and the attributes below the block are
            // placed.
            BlockHeight(listIns, listOuts);

            //Border form

            if (_dv.BlockForm.Contains("Square"))
                BordersSquare(ents);

            //Attributes for inputs
            int j = 0;

            // One row per connector unit: a count of 3 produces three rows, each 4 units lower
            // than the last, starting at y -6.
            foreach (Connector c in listIns)
            {
                for (int z = 0; z < Convert.ToInt32(c.Quantity); z++)
                {
                    // Connector type text goes just outside the left border at x -length-1, 0.5
                    // above the row's stub line.
                    AddAttributeDefinition(c.Layer, 1.6, new Point3d(-length - 1, -6 - (j * 4) + 0.5, 0), "IN", c.ConnectorInfo, c.ConnectorInfo, "Type", ents);

                    // With more than one unit the description gets a running number, e.g. "Port"
                    // becomes "Port1", "Port2"; a single unit keeps the plain text.
                    if (Convert.ToInt32(c.Quantity) > 1)
                    {
                        AddAttributeDefinition(c.Layer + "_Note", 1.8, new Point3d(-length + 1, -6 - (j * 4) - 0.6, 0), "IN", c.Description, c.Description + (z + 1), "Description", ents);
                    }
                    else
                    {
                        AddAttributeDefinition(c.Layer + "_Note", 1.8, new Point3d(-length + 1, -6 - (j * 4) - 0.6, 0), "IN", c.Description, c.Description, "Description", ents);
                    }
                    // The stub line uses the same row index, so text and line stay aligned.
                    ConnectorLines(ents, c.Layer, "IN", j);
                    j++;
                }
            }

            // Outputs restart at row 0 so they sit level with the inputs on the right side.
            j = 0;

            //Attributes for outputs
            foreach (Connector c in listOuts)
            {
                for (int z = 0; z < Convert.ToInt32(c.Quantity); z++)
                {
                    AddAttributeDefinition(c.Layer, 1.6, new Point3d(length + 1, -6 - (j * 4) + 0.5, 0), "OUT", c.ConnectorInfo, c.ConnectorInfo, "Type", ents);

                    if (Convert.ToInt32(c.Quantity) > 1)
                    {
                        AddAttributeDefinition(c.Layer + "_Note", 1.8, new Point3d(length - 1, -6 - (j * 4) - 0.6, 0), "OUT", c.Description, c.Description + (z + 1), "Description", ents);
                    }
                    else
                    {
                        AddAttributeDefinition(c.Layer + "_Note", 1.8, new Point3d(length - 1, -6 - (j * 4) - 0.6, 0), "OUT", c.Description, c.Description, "Description", ents);
                    }
                    ConnectorLines(ents, c.Layer, "OUT", j);
                    j++;
                }
            }

            // Manufacturer and model labels are added last, after hard options may have replaced
            // the model.
            mod_manuf_attribute(ents, db);

            return ents;
        }

        /// <summary>
        /// Adds one constant attribute definition for a connector label; the side and the kind of
        /// text decide the alignment so labels hug the border from the correct direction.
        /// </summary>
        private void AddAttributeDefinition(string layer, double textSize, Point3d position, string side, string tag, string textString, string type, DBObjectCollection ents)
        {
            AttributeDefinition attDef = new AttributeDefinition();
            attDef.Tag = tag;
            // If the layer cannot be assigned, the exception is swallowed and the definition keeps
            // its default layer.
            try
            {
                attDef.Layer = layer;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            attDef.TextString = textString;
            attDef.Height = textSize;

            // On the IN side type text is right-aligned so it ends outside the left border, and
            // description text starts inside it; the OUT side mirrors this.
            if (side == "IN")
            {
                if (type == "Type")
                {
                    attDef.HorizontalMode = TextHorizontalMode.TextRight;
                    attDef.AlignmentPoint = position;
                }
                else
                {
                    attDef.Position = position;
                }
            }
            else
            {
                if (type == "Type")
                {
                    attDef.Position = position;
                }
                else
                {
                    attDef.HorizontalMode = TextHorizontalMode.TextRight;
                    attDef.AlignmentPoint = position;
                }
            }
            // Constant definitions keep the text fixed in the block definition rather than asking
            // for a value per reference.
            attDef.Constant = true;
            attDef.Verifiable = true;
            ents.Add(attDef);
        }

        /// <summary>
        /// Adds the four lines of the rectangular border. With length 16 and height 28 the corners
        /// are (-16,-26), (16,-26), (16,2) and (-16,2).
        /// </summary>
        private void BordersSquare(DBObjectCollection ents)
        {
            Point3d[] points = new Point3d[]
            {
                new Point3d(-length,-height + 2,0), new Point3d(length,-height + 2,0),
                new Point3d(length,2,0), new Point3d(-length,2,0)
            };

            // The last point joins back to the first, closing the rectangle.
            for (int i = points.GetUpperBound(0), x = 0; x <= i; x++)
            {
                int num = x == i ? 0 : x + 1;
                ZwSoft.ZwCAD.DatabaseServices.Line line = new ZwSoft.ZwCAD.DatabaseServices.Line(points[x], points[num]);
                try
                {
                    line.Layer = "Device_Border";
                }
                catch (ZwSoft.ZwCAD.Runtime.Exception)
                {
                }
                line.LineWeight = LineWeight.ByLayer;
                ents.Add(line);
            }
        }

        /// <summary>
        /// Adds the centred manufacturer and model labels at the top of the block, using a smaller
        /// text height for names longer than 15 characters.
        /// </summary>
        private void mod_manuf_attribute(DBObjectCollection ents, Database db)
        {
            AttributeDefinition attDefManuf = new AttributeDefinition();
            attDefManuf.Tag = "MANUFACTURER";
            try
            {
                attDefManuf.Layer = "Device_Manuf";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            // Resolves to y -0.8, just under the top border at y 2; the model label follows at y
            // -3.5.
            Point3d labelPosition = new Point3d(0, -4 + 3.2, 0);
            attDefManuf.HorizontalMode = TextHorizontalMode.TextCenter;
            attDefManuf.AlignmentPoint = labelPosition;
            attDefManuf.TextString = _dv.Manufacturer;
            attDefManuf.Constant = true;
            attDefManuf.LockPositionInBlock = true;
            attDefManuf.Height = 2;

            attDefManuf.TextString = _dv.Manufacturer;

            // A null manufacturer makes the length check throw; the catch keeps the height at 2.
            try
            {
                if (_dv.Manufacturer.Length > 15)
                    attDefManuf.Height = 1.5;
            }
            catch (System.Exception)
            {
            }

            ents.Add(attDefManuf);

            // A model of "No" is replaced by the string held in ChangeVariable, which is then
            // cleared so later inserts do not reuse it.
            if (_dv.Model.Equals("No"))
            {
                _dv.Model = ChangeVariable.getValueString();
                ChangeVariable.purgeValueString();
            }

            AttributeDefinition attDefModel = new AttributeDefinition();
            attDefModel.Tag = "MODEL";
            try
            {
                attDefModel.Layer = "Device_Model";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            attDefModel.TextString = _dv.Model;
            Point3d labelPosition1 = new Point3d(0, -3.5, 0);
            attDefModel.HorizontalMode = TextHorizontalMode.TextCenter;
            attDefModel.AlignmentPoint = labelPosition1;
            attDefModel.TextStyleId = db.Textstyle;
            attDefModel.LockPositionInBlock = true;
            attDefModel.Constant = true;
            attDefModel.Height = 2;

            try
            {
                if (_dv.Model.Length > 15)
                    attDefModel.Height = 1.5;
            }
            catch (System.Exception)
            {
            }

            ents.Add(attDefModel);

        }

        /// <summary>
        /// Shows the soft-options dialog modally for the current device, handing it the open
        /// transaction and the inserted reference.
        /// </summary>
        private void Options_form(string manufacturer, string model, BlockTableRecord btr, Transaction tr, BlockReference insert, string Database)
        {
            SoftOptions form = new SoftOptions(_dv.Manufacturer, _dv.Model, btr, tr, insert, this.Height, Database);

            // Without the control box the dialog can't be closed from its title bar, only through
            // its own controls.
            form.ControlBox = false;
            form.ShowDialog();
        }

        /// <summary>
        /// Shows the hard-options dialog modally; its results are read afterwards from
        /// Change_In_Out and ChangeVariable by BlockEntities.
        /// </summary>
        private void Hard_Options(string manufacturer, string model, string Database, string Ins, string Outs)
        {
            HardOptions form = new HardOptions(_dv.Manufacturer, _dv.Model, Database, Ins, Outs);

            form.ControlBox = false;
            form.ShowDialog();
        }

        /// <summary>
        /// Adds a 6-unit stub from the border outwards for connector row j, on the connector's
        /// layer with "_Conn" appended.
        /// </summary>
        private void ConnectorLines(DBObjectCollection ents, string layer, string side, int j)
        {
            ZwSoft.ZwCAD.DatabaseServices.Line line = null;
            Point3d a, b;
            if (side == "IN")
            {
                // Row j sits at y -6 - 4j, so row 0 is at -6 and row 2 at -14, matching the label
                // positions.
                a = new Point3d(-length, -6 - (j * 4), 0);
                b = new Point3d(-length - 6, -6 - (j * 4), 0);
                line = new ZwSoft.ZwCAD.DatabaseServices.Line(a, b);
            }
            else if (side == "OUT")
            {
                a = new Point3d(length, -6 - (j * 4), 0);
                b = new Point3d(length + 6, -6 - (j * 4), 0);
                line = new ZwSoft.ZwCAD.DatabaseServices.Line(a, b);
            }
            try
            {
                line.Layer = layer + "_Conn";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            ents.Add(line);
        }

        /// <summary>
        /// Block height is four units per row of the longer side plus 8. Example: 3 inputs and 5
        /// outputs give 5 * 4 + 8 = 28, so the border bottom is at y -26 and the lowest row at -22.
        /// </summary>
        private void BlockHeight(List<Connector> listIns, List<Connector> listOuts)
        {
            int inNumber = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            int outNumber = listOuts.Sum(x => Convert.ToInt32(x.Quantity));

            height = inNumber < outNumber
                ? outNumber * 4 + 8
                : inNumber * 4 + 8;
        }

        /// <summary>
        /// Add is enabled only while a manufacturer is selected.
        /// </summary>
        private void SetButton()
        {
            Add.Enabled = (comboBox2.SelectedItem != null);
        }

        /// <summary>
        /// Switching manufacturer points Database at that file and refills the groups, which
        /// reloads the models.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetButton();
            Database = comboBox2.SelectedItem.ToString();
            // The manufacturer passed to device lookups is the database file name.
            manufacturer = Database;
            FillDataCombo(Database);
        }

        private void ConnectDB_Click(object sender, EventArgs e)
        {
            Database = comboBox2.SelectedItem.ToString();
            FillDataCombo(Database);
        }

        /// <summary>
        /// Expose the connector strings of the device being inserted, after any hard-option
        /// changes.
        /// </summary>
        public string getIns()
        {
            return _dv.INs;
        }

        public string getOuts()
        {
            return _dv.OUTs;
        }

        /// <summary>
        /// Hides the form while the rename dialog for sysname and IP runs modally, then shows it
        /// again.
        /// </summary>
        private void Rename_BTN_Click(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Hide();

            var renameNoun = new RenameSysnameAndIP();
            renameNoun.ShowDialog();
            Show();
        }

        /// <summary>
        /// The form is hidden only while the helper is constructed; nothing else is called on it
        /// here.
        /// </summary>
        private void MoveAtt_BTN_Click(object sender, EventArgs e)
        {
            Hide();

            var moveAtt = new MoveAttInBlock();

            Show();
        }

        private void Move_Click(object sender, EventArgs e)
        {
            Hide();

            var move = new MoveComm();

            Show();
        }

        /// <summary>
        /// Sets every filter at once and redraws the preview a single time; ticking selects
        /// "Chosen", unticking returns to "Full".
        /// </summary>
        private void ChB_All_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (ChB_All.Checked)
                {
                    // Raised first so the fourteen CheckedChanged handlers skip their redraw.
                    _allFilters = true;
                    Video.Checked = true;
                    VideoAnalog.Checked = true;
                    Audio.Checked = true;
                    AudioAnalog.Checked = true;
                    Network.Checked = true;
                    Control.Checked = true;
                    Sync.Checked = true;
                    Fiber.Checked = true;
                    Data.Checked = true;
                    PowerSupply.Checked = true;
                    PoE.Checked = true;
                    RF.Checked = true;
                    Hybrid.Checked = true;
                    Intercom.Checked = true;
                    _filterType = "Chosen";
                    DrawBlockOnCanvas();
                    // Cleared afterwards so later single-checkbox changes redraw again.
                    _allFilters = false;
                }
                else
                {
                    _allFilters = true;
                    Video.Checked = false;
                    VideoAnalog.Checked = false;
                    Audio.Checked = false;
                    AudioAnalog.Checked = false;
                    Network.Checked = false;
                    Control.Checked = false;
                    Sync.Checked = false;
                    Fiber.Checked = false;
                    Data.Checked = false;
                    PowerSupply.Checked = false;
                    PoE.Checked = false;
                    RF.Checked = false;
                    Hybrid.Checked = false;
                    Intercom.Checked = false;
                    _filterType = "Full";
                    DrawBlockOnCanvas();
                    _allFilters = false;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Flips the stored preview setting between "Show" and "Hidden" and resizes the form to
        /// match.
        /// </summary>
        private void ExpandBTN_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.BlockPreview = Properties.Settings.Default.BlockPreview == "Show"
                                                            ? "Hidden"
                                                            : "Show";
            SetWidthOfBELDAVIO();
        }

        /// <summary>
        /// 780 pixels reveals the preview panel at x 384, while 400 hides it; the setting is saved
        /// each time so the choice persists.
        /// </summary>
        private void SetWidthOfBELDAVIO()
        {
            if (Properties.Settings.Default.BlockPreview == "Show")
            {
                this.Width = 780;
                _expandedView = false;
                ExpandBTN.Text = "<";
            }
            else
            {
                this.Width = 400;
                _expandedView = true;
                ExpandBTN.Text = ">";
            }

            Properties.Settings.Default.Save();
        }

        private void Canvas_Click(object sender, EventArgs e)
        {

        }

        private void Canvas_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Repaints the whole panel during scrolling so the drawn preview follows the scroll
        /// position.
        /// </summary>
        private void panel1_Scroll(object sender, ScrollEventArgs e)
        {
            panel1.Invalidate(true);
            panel1.Refresh();
        }

        private void panel1_Scroll_1(object sender, ScrollEventArgs e)
        {
            panel1.Invalidate(true);
            panel1.Refresh();
        }

        /// <summary>
        /// Draws the preview: a 160-pixel frame at (90,50) with sysname above, manufacturer and
        /// model inside, connector stubs and labels on both sides and power below.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {

            System.Drawing.StringFormat farFormat = new System.Drawing.StringFormat
            {
                Alignment = System.Drawing.StringAlignment.Center
            };

            System.Drawing.StringFormat farFormatR = new System.Drawing.StringFormat
            {
                Alignment = System.Drawing.StringAlignment.Far
            };

            System.Drawing.StringFormat nearFormat = new System.Drawing.StringFormat
            {
                Alignment = System.Drawing.StringAlignment.Near
            };
            System.Drawing.Font f = new System.Drawing.Font("Arial", 8);

            using (System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Color.Black, 1))
            {
                // Frame height comes from DrawBlockOnCanvas, so both must count connectors with
                // the same filter.
                System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(90, 50, 160, _canvasDeviceHeight);

                e.Graphics.DrawRectangle(p, rectangle);
                e.Graphics.DrawString(_previewDevice.Sysname, f, System.Drawing.Brushes.Black, 170, 35, farFormat);
                e.Graphics.DrawString(_previewDevice.Manufacturer, f, System.Drawing.Brushes.Black, 170, 55, farFormat);
                e.Graphics.DrawString(_previewDevice.Model, f, System.Drawing.Brushes.Black, 170, 70, farFormat);

                // Filtered again here with the current _filterType, since a paint can run at any
                // time after the filter changes.
                List<Connector> lIn = GetConnectors(_previewDevice.INs, _filterType);
                List<Connector> lOut = GetConnectors(_previewDevice.OUTs, _filterType);

                int quantityOfInConnectors = lIn.Sum(x => Convert.ToInt32(x.Quantity));
                int quantityOfOutConnectors = lOut.Sum(x => Convert.ToInt32(x.Quantity));

                // Row i starts at 1, so the first stub is at y 100; inputs span x 50 to 90 and
                // outputs 250 to 290.
                for (int i = 1; i < quantityOfInConnectors + 1; i++)
                {
                    e.Graphics.DrawLine(p, 50, 80 + (i * 20), 90, 80 + (i * 20));
                }

                for (int i = 1; i < quantityOfOutConnectors + 1; i++)
                {
                    e.Graphics.DrawLine(p, 250, 80 + (i * 20), 290, 80 + (i * 20));
                }

                int j = 0;

                foreach (Connector c in lIn)
                {
                    for (int z = 0; z < Convert.ToInt32(c.Quantity); z++)
                    {
                        // Type text ends just left of the stub and the description starts inside
                        // the frame, 8 pixels lower than the type text.
                        e.Graphics.DrawString(c.ConnectorInfo, f, System.Drawing.Brushes.Black, 84, 85 + j * 20, farFormatR);
                        e.Graphics.DrawString(c.Description, f, System.Drawing.Brushes.Black, 98, 93 + j * 20);

                        j++;
                    }
                }
                j = 0;
                foreach (Connector c in lOut)
                {
                    for (int z = 0; z < Convert.ToInt32(c.Quantity); z++)
                    {
                        e.Graphics.DrawString(c.ConnectorInfo, f, System.Drawing.Brushes.Black, 258, 85 + j * 20);
                        e.Graphics.DrawString(c.Description, f, System.Drawing.Brushes.Black, 242, 93 + j * 20, farFormatR);

                        j++;
                    }
                }

                // Shows only the device's own power; option power is added only when the block is
                // inserted.
                e.Graphics.DrawString(_previewDevice.Power.ToString() + "W", f, System.Drawing.Brushes.Black, 170, _canvasDeviceHeight + 30, farFormat);
            }
        }

        /// <summary>
        /// Every filter checkbox handler does the same: re-read the filters, pick "Chosen" if any
        /// are ticked or "Full" otherwise, and redraw, unless "Select All" is running.
        /// </summary>
        private void Video_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    // With no ticked types "Full" is used, because "Chosen" with an empty list
                    // would drop every connector.
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void VideoAnalog_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void Audio_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void AudioAnalog_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void Network_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void Control_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void Sync_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void Fiber_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void Data_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void PowerSupply_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void PoE_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void RF_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void Hybrid_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void Intercom_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_allFilters)
                {
                    GetSelectedTypes();
                    _filterType = _typeOfSignal.Count > 0 ? "Chosen" : "Full";
                    DrawBlockOnCanvas();
                }
            }
            catch (Exception)
            {

            }
        }

        private void textBox1_TextChanged_1(object sender, EventArgs e)
        {

        }

        private void BELDAVIO_Load(object sender, EventArgs e)
        {

        }
    }
}
