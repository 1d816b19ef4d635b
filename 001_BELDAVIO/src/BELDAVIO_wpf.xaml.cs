using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml;
using System.Threading;
using System.Text.RegularExpressions;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Threading;
using System.IO.Ports;

using Microsoft.Win32;

using BELDAVIO.Additional;
using BELDAVIO.BELDAVIO.Floorplans;
using BELDAVIO.BELDAVIO.Excel;
using BELDAVIO.Visio;
using DrawFree;
using DrawRack;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using AutoCADDocument = ZwSoft.ZwCAD.ApplicationServices.Document;
using System.Linq.Expressions;

namespace BELDAVIO
{
    using ChangeFilters;
    using System.Diagnostics;
    using System.Windows.Media;
    using static global::BELDAVIO.Visio.Visio;

    public partial class BELDAVIO_wpf : Window
    {
        /// <summary>
        /// Half the width of a device block body. The border runs from x = -16 to x = 16, input
        /// stub lines extend 6 units left of -16 and output stubs 6 units right of 16, and the
        /// connector labels are placed relative to the same value.
        /// </summary>
        static double length = 16;
        private List<string> _models = new List<string>();
        private List<string> _tables = new List<string>();
        private List<string> _manufacturers = new List<string>();
        private List<string> _typeOfSignal = new List<string>();
        /// <summary>
        /// The device currently previewed or being drawn. It is replaced on every list selection
        /// and re-read before each block, because BlockEntities overwrites its INs and OUTs after
        /// the hard-options dialog and may replace its Model, and CreateBlock reads its Sysname,
        /// Model, Power and User.
        /// </summary>
        private Device _dv = new Device();
        /// <summary>
        /// Holds the drag helper of the most recent interactive insertion; every CreateBlock call
        /// that places a block by dragging creates a new one.
        /// </summary>
        private static MyBlockJig blockJig = null;
        private static string fullstring;
        /// <summary>
        /// Splits a connector string into entries of the form Layer:Quantity_Info(Description, each
        /// closed by a backslash. Group 2 is the layer, compared with the codes in _typeOfSignal;
        /// group 4 is the count; group 6 is the connector text before the opening parenthesis;
        /// group 10 is everything after the parenthesis up to the next backslash. For
        /// VideoD:2_HDMI(Out, a backslash, then LAN:1_RJ45(Net, the two entries give VideoD, 2,
        /// HDMI, Out and LAN, 1, RJ45, Net.
        /// </summary>
        private Regex _connectorsRegex = new Regex(@"((.[^:]+)(:)(\d+)(_)((^$)|([^(]*))?([(])(.[^\\]*)?([\\])?)");
        /// <summary>
        /// Extra downward offset subtracted from the y-positions of the attributes placed under a
        /// block; the code here only ever assigns it 0.
        /// </summary>
        private double _formConstant = 0;
        /// <summary>
        /// Extra watts taken from ChangeVariable after the hard-options dialog in BlockEntities.
        /// CreateBlock adds it to the device's Power in the POWER attribute and then resets it to
        /// 0, so it never carries over to the next block. Being static, it is shared by every
        /// instance of this window.
        /// </summary>
        private static double full_power = 0;

        private List<int> position_chosen = new List<int>();
        private List<int> height_list = new List<int>();
        private List<string> ConnectorList = new List<string>();
        private List<string> SelectedConn_List = new List<string>();
        private int i = 1;

        ChangeFilters_wpf _winFrm2;
        ChC _winFrm3;

        /// <summary>
        /// Drawing files last chosen on the DWG import tab; kept so the grid can be refreshed after
        /// an import or on request without asking for the files again.
        /// </summary>
        private List<string> _dwgFiles = new List<string>();
        /// <summary>
        /// Spreadsheet last chosen on the Excel import tab; reused by its refresh button and after
        /// each Excel import.
        /// </summary>
        private string _excelFile = "";
        /// <summary>
        /// Spreadsheet last chosen on the second spreadsheet tab; reused by its refresh button and
        /// after each import from that tab.
        /// </summary>
        private string _excelFileSM = "";
        private BELDAVIO.Floorplans.Floorplans.SymbolViewModel svm;
        private ExcelItemViewModel eivm;
        private SMExcelItemViewModel seivm;

        /// <summary>
        /// Folder scanned at start-up for database files; each .xml file name becomes one entry in
        /// the manufacturer list. The query methods build their connection strings from the same
        /// folder written out in full.
        /// </summary>
        private string _addressOfBases = "C:\\\\Users\\\\Public\\\\SharedLibrary";

        private static string Table;
        private static string search;
        /// <summary>
        /// Total height of the block body in drawing units, set by BlockHeight from the larger of
        /// the input and output connector counts. CreateBlock reads it after BlockEntities returns
        /// to place the attributes under the body, and BordersSquare uses it for the bottom edge.
        /// </summary>
        private static int height;
        private static string fullname;
        private static string Description;
        private static string manufacturer;
        private static string model;
        /// <summary>
        /// Name of the manufacturer database in use. It is set when the manufacturer changes, when
        /// a result from another database is picked in search-everywhere mode, and by each import
        /// before a device is read; it is passed on to the hard- and soft-options dialogs.
        /// </summary>
        private static string Database;
        private static string comment;
        private static string man;
        private static string m;

        /// <summary>
        /// Maps each model found by the all-databases search to the database it came from, so
        /// selecting a result can switch to that database. Keys are model names only; when two
        /// databases hold the same model, the first one added keeps the entry.
        /// </summary>
        private Dictionary<string, string> _searchEverywhere = new Dictionary<string, string>();

        /// <summary>
        /// Captions shown in the four comment text boxes; the settings store the short codes sys,
        /// pow, loc and ip in their place.
        /// </summary>
        private string _sys = "SYSNAME";
        private string _pow = "POWER";
        private string _loc = "LOCATION";
        private string _ip = "IP-address";

        /// <summary>
        /// Opacity of a comment text box whose field is marked hidden; shown fields use 1.
        /// </summary>
        private double _opacity = 0.4;

        /// <summary>
        /// Fills the manufacturer list from the database files, binds the three import grids to
        /// their view models, then restores the comment order and visibility saved in the settings.
        /// Selecting index 0 raises the manufacturer SelectionChanged handler, which loads that
        /// database's tables; any failure in that selection is ignored, so the window still opens.
        /// </summary>
        public BELDAVIO_wpf()
        {
            InitializeComponent();
            // The box starts ticked; its value is passed as the second argument to the naming
            // dialog in the submit and Excel import handlers.
            Unique_Checkbox.IsChecked = true;
            foreach (var filename in Directory.GetFiles(_addressOfBases, "*.xml"))
            {
                // A file named only .xml has an empty name without its extension and would give an
                // unusable entry, so it is skipped.
                if (String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(filename)))
                {
                    continue;
                }
                ManufacturerComboBox.Items.Add(Path.GetFileNameWithoutExtension(filename));
            }

            List<string> file_lst = new List<string>();
            // The DWG grid starts with no files; SymbolUpdate refills it once files are chosen.
            svm = new BELDAVIO.Floorplans.Floorplans.SymbolViewModel(file_lst);
            ImportDWGsDevicesDataGrid.DataContext = svm;

            eivm = new ExcelItemViewModel();
            ImportExcelDevicesDataGrid.DataContext = eivm;

            seivm = new SMExcelItemViewModel();
            ImportExcelSMDevicesDataGrid.DataContext = seivm;

            try
            {
                ManufacturerComboBox.SelectedIndex = 0;
            }
            catch (Exception ex) { }
            // GalririoBlockHidden holds one flag per comment box by position 0 to 3: "1" shows the
            // box at full opacity with its Hidden box unticked, "0" dims it to _opacity and ticks
            // the box. Any other value leaves that box unchanged, and entries after the fourth
            // match no branch.
            int index = 0;
            foreach (string i in Properties.Settings.Default.GalririoBlockHidden)
            {
                if (index == 0 & i == "1")
                {
                    ChB_Comm0_Hidden.IsChecked = false;
                    TB_COMM0.Opacity = 1;
                }
                if (index == 0 & i == "0")
                {
                    ChB_Comm0_Hidden.IsChecked = true;
                    TB_COMM0.Opacity = _opacity;
                }
                if (index == 1 & i == "1")
                {
                    ChB_Comm1_Hidden.IsChecked = false;
                    TB_COMM1.Opacity = 1;
                }
                if (index == 1 & i == "0")
                {
                    ChB_Comm1_Hidden.IsChecked = true;
                    TB_COMM1.Opacity = _opacity;
                }
                if (index == 2 & i == "1")
                {
                    ChB_Comm2_Hidden.IsChecked = false;
                    TB_COMM2.Opacity = 1;
                }
                if (index == 2 & i == "0")
                {
                    ChB_Comm2_Hidden.IsChecked = true;
                    TB_COMM2.Opacity = _opacity;
                }
                if (index == 3 & i == "1")
                {
                    ChB_Comm3_Hidden.IsChecked = false;
                    TB_COMM3.Opacity = 1;
                }
                if (index == 3 & i == "0")
                {
                    ChB_Comm3_Hidden.IsChecked = true;
                    TB_COMM3.Opacity = _opacity;
                }
                index = index + 1;
            }


            index = 0;
            // GalririoBlockConfiguration holds the field code for each comment position 0 to 3.
            // Positions 0 to 2 tick the matching radio button and set the caption; position 3 has
            // no radio buttons and only gets its caption. For example sys, loc, pow, ip ticks
            // Sysname in row 0, Location in row 1 and Power in row 2, and shows IP-address in the
            // fourth box.
            foreach (string i in Properties.Settings.Default.GalririoBlockConfiguration)
            {
                if (index == 0)
                {
                    if (i == "sys")
                    {
                        RB_Comm0_Sysname.IsChecked = true;
                        TB_COMM0.Text = _sys;
                    }
                    if (i == "pow")
                    {
                        RB_Comm0_Power.IsChecked = true;
                        TB_COMM0.Text = _pow;
                    }
                    if (i == "loc")
                    {
                        RB_Comm0_Location.IsChecked = true;
                        TB_COMM0.Text = _loc;
                    }
                    if (i == "ip")
                    {
                        RB_Comm0_IP.IsChecked = true;
                        TB_COMM0.Text = _ip;
                    }
                }
                if (index == 1)
                {
                    if (i == "sys")
                    {
                        RB_Comm1_Sysname.IsChecked = true;
                        TB_COMM1.Text = _sys;
                    }
                    if (i == "pow")
                    {
                        RB_Comm1_Power.IsChecked = true;
                        TB_COMM1.Text = _pow;
                    }
                    if (i == "loc")
                    {
                        RB_Comm1_Location.IsChecked = true;
                        TB_COMM1.Text = _loc;
                    }
                    if (i == "ip")
                    {
                        RB_Comm1_IP.IsChecked = true;
                        TB_COMM1.Text = _ip;
                    }
                }
                if (index == 2)
                {
                    if (i == "sys")
                    {
                        RB_Comm2_Sysname.IsChecked = true;
                        TB_COMM2.Text = _sys;
                    }
                    if (i == "pow")
                    {
                        RB_Comm2_Power.IsChecked = true;
                        TB_COMM2.Text = _pow;
                    }
                    if (i == "loc")
                    {
                        RB_Comm2_Location.IsChecked = true;
                        TB_COMM2.Text = _loc;
                    }
                    if (i == "ip")
                    {
                        RB_Comm2_IP.IsChecked = true;
                        TB_COMM2.Text = _ip;
                    }
                }
                if (index == 3)
                {
                    if (i == "sys")
                    {
                        TB_COMM3.Text = _sys;
                        TB_COMM3.Text = _sys;
                    }
                    if (i == "pow")
                    {
                        TB_COMM3.Text = _pow;
                        TB_COMM3.Text = _pow;
                    }
                    if (i == "loc")
                    {
                        TB_COMM3.Text = _loc;
                        TB_COMM3.Text = _loc;
                    }
                    if (i == "ip")
                    {
                        TB_COMM3.Text = _ip;
                        TB_COMM3.Text = _ip;
                    }
                }
                index = index + 1;
            }
            // Disables in later rows the field already taken by an earlier row, so one field
            // cannot be picked twice: row 0's choice is disabled in rows 1 and 2, and row 1's
            // choice in row 2. The radio-button click handlers keep the same rule after start-up.
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm1_Sysname.IsEnabled = false;
                RB_Comm2_Sysname.IsEnabled = false;
            }
            if (RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm1_Power.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = false;
            }
            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm1_Location.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = false;
            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm1_IP.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = false;
            }
            if (RB_Comm1_Sysname.IsChecked == true)
            {
                RB_Comm2_Sysname.IsEnabled = false;
            }
            if (RB_Comm1_Power.IsChecked == true)
            {
                RB_Comm2_Power.IsEnabled = false;
            }
            if (RB_Comm1_Location.IsChecked == true)
            {
                RB_Comm2_Location.IsEnabled = false;
            }
            if (RB_Comm1_IP.IsChecked == true)
            {
                RB_Comm2_IP.IsEnabled = false;
            }
        }
        /// <summary>
        /// Reloads the table list for the chosen database. Picking a result in search-everywhere
        /// mode changes this combo box as well, so the device list, preview and Database are only
        /// reset when that search is off or its text is empty; otherwise the search results would
        /// be wiped.
        /// </summary>
        private void ManufacturerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetTablesFromDatabase();
            if (SearchEverywhereCheckBox.IsChecked == false | SearchDeviceTextBox.Text == "")
            {
                DevicesListBox.ItemsSource = new List<string>();
                BlockCanvas.Children.Clear();
                Database = ManufacturerComboBox.SelectedItem.ToString();
            }
        }
        /// <summary>
        /// Fills the device list from the chosen table, except while an all-databases search is
        /// showing, where the list holds search results instead.
        /// </summary>
        private void TablesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SearchEverywhereCheckBox.IsChecked == false | SearchDeviceTextBox.Text == "")
            {
                GetModelsFromDatabase();
            }
        }
        /// <summary>
        /// Empty text restores the model list of the selected table. Any other text is matched,
        /// ignoring case and anywhere in the model name, against Full_Table of the current
        /// database, or of every database when SearchEverywhereCheckBox is ticked.
        /// </summary>
        private void SearchDeviceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchDeviceTextBox.Text))
            {
                GetModelsFromDatabase();
            }
            else
            {
                if (SearchEverywhereCheckBox.IsChecked == false)
                {
                    GetModelsFromFull(SearchDeviceTextBox.Text);
                }
                else
                {
                    GetModelsFromAllDatabases(SearchDeviceTextBox.Text);
                }
            }
        }
        /// <summary>
        /// Loads the selected model and redraws the preview with the current signal filters. In
        /// search-everywhere mode the database comes from _searchEverywhere, and setting
        /// ManufacturerComboBox.SelectedItem raises that box's handler, which leaves the results
        /// alone because search mode is on. Any failure, including a null selection after the list
        /// is cleared, leaves an empty Device in _dv.
        /// </summary>
        private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (SearchEverywhereCheckBox.IsChecked == false | SearchDeviceTextBox.Text == "")
                {
                    _dv = SQLite.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());
                    DescriptionTextBox.Text = _dv.Comment;
                }
                else
                {
                    var value = DevicesListBox.SelectedItem.ToString();
                    var manuf = _searchEverywhere[value];
                    ManufacturerComboBox.SelectedItem = manuf;
                    Database = manuf;
                    _dv = SQLite.GetDeviceInfo(manuf, "Full_Table", manuf, DevicesListBox.SelectedItem.ToString());
                    DescriptionTextBox.Text = _dv.Comment;
                }
                // The filter list is rebuilt from the checkboxes before drawing so the preview
                // matches the current ticks.
                GetSelectedTypes();
                CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
            }
            catch (Exception)
            {
                _dv = new Device();
            }
        }
        /// <summary>
        /// Inserts one or more copies of the selected device. The window is hidden while the naming
        /// dialog, the hard-options dialog and the drag run, and it is shown again on every way
        /// out: a cancelled dialog, the normal end, or an exception such as no device being
        /// selected.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            try
            {
                _typeOfSignal.Clear();
                this.Hide();
                AutoCADLayers.AddLayers();

                // _typeOfSignal is rebuilt here; an empty list later selects the Full path, which
                // keeps every connector.
                GetSelectedTypes();

                var deviceSelected = DevicesListBox.SelectedItem.ToString();

                _dv = SQLite.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());


                string sysname1 = _dv.Sysname;
                // The naming dialog is seeded with the device's default system name and the
                // uniqueness tick; its Sysname, Number and Quantity results drive the loop below.
                CheckUniqueNameMultiple nm1 = new CheckUniqueNameMultiple(sysname1, Unique_Checkbox.IsChecked.Value);
                var result1 = nm1.ShowDialog();
                if (nm1.DialogResult != true)
                {
                    this.Show();
                    return;
                }

                // The quantity comes back as text; a value that is not an integer throws, and the
                // outer catch shows the window again without drawing anything.
                int quantity = Convert.ToInt32(nm1.ReturnQuantity());

                for (int k = 0; k < quantity; k++)
                {
                    // The device is re-read for every copy because BlockEntities overwrites
                    // _dv.INs and _dv.OUTs after the hard-options dialog and may replace
                    // _dv.Model, so each copy starts again from the database values.
                    _dv = SQLite.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());
                    string num_0 = "";
                    try
                    {
                        // Copies are numbered from the dialog's start number plus the copy index,
                        // padded to two digits: start 7 with quantity 3 gives 07, 08 and 09,
                        // appended to the base name, so a base CAM gives CAM07, CAM08 and CAM09.
                        // If the number is not an integer, num_0 stays empty.
                        num_0 = (Convert.ToInt32(nm1.ReturnNumber()) + k).ToString("D2");
                    }
                    catch (Exception) { }
                    _dv.Sysname = $"{nm1.ReturnSysname()}{num_0}";

                    if (_dv.BlockForm.Contains("Square")) _formConstant = 0;
                    // No ticked signal types means Full, which keeps every connector; otherwise
                    // Chosen keeps only connectors whose layer is in _typeOfSignal.
                    if (_typeOfSignal.Count() == 0)
                    {
                        CreateBlock(_dv.FullName, "Full");
                        try
                        {
                            // SelectLast returns the entity added last, which after a successful
                            // drag is the block reference CreateBlock just appended; only block
                            // references are passed to AttributesPropertiesPosition, and a failed
                            // selection is ignored.
                            var result2 = ed.SelectLast();
                            SelectionSet _buffer = result2.Value;
                            foreach (SelectedObject s in _buffer)
                            {
                                if (s.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                                {
                                    AttributesProperties.AttributesPropertiesPosition(s.ObjectId);
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        CreateBlock(_dv.FullName, "Chosen");
                        try
                        {
                            var result2 = ed.SelectLast();
                            SelectionSet _buffer = result2.Value;
                            foreach (SelectedObject s in _buffer)
                            {
                                if (s.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                                {
                                    AttributesProperties.AttributesPropertiesPosition(s.ObjectId);
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    // With no usable start number every copy would get the same name, and the loop
                    // stops after the first block, whatever the quantity.
                    if (num_0 == "")
                    {
                        break;
                    }
                }


                this.Show();
                // The screen is updated and regenerated once, after all copies are placed.
                ed.UpdateScreen();
                ed.Regen();
            }
            catch (Exception)
            {
                this.Show();
            }
        }
        /// <summary>
        /// Lists the tables of the selected manufacturer's database, sorted by name, leaving out
        /// Full_Table and the option, parameter, backup and sqlite_sequence tables. The .xml
        /// database files are opened as SQLite databases through the Data Source connection string;
        /// any failure, such as no manufacturer selected, leaves the table list empty.
        /// </summary>
        private void GetTablesFromDatabase()
        {
            try
            {
                string sql = "SELECT name " +
                            " FROM sqlite_master " +
                            "WHERE type='table' " +
                            "AND name IS NOT 'sqlite_sequence' " +
                            "AND name IS NOT 'Options' " +
                            "AND name IS NOT 'Options_Hard' " +
                            "AND name IS NOT 'Full_Table' " +
                            "AND name IS NOT 'Options_Backup' " +
                            "AND name IS NOT 'Parameters' " +
                            "AND name IS NOT 'OptionsHard_Backup' " +
                            "ORDER BY name";
                string connString = @"Data Source = C:\Users\Public\SharedLibrary\" +
                    ManufacturerComboBox.SelectedItem.ToString() + ".xml;Version=3";
                string columnName = "name";
                _tables = SQLite.ReturnList(connString, sql, columnName);
                TablesComboBox.ItemsSource = _tables;
            }
            catch (Exception)
            {
                _tables.Clear();
                TablesComboBox.ItemsSource = _tables;
            }
        }
        /// <summary>
        /// Reads the Model column of the selected table and shows it sorted. The table name is
        /// wrapped in single quotes with embedded quotes doubled, so Rack's becomes 'Rack''s'; with
        /// no table selected the call throws and the list is emptied.
        /// </summary>
        private void GetModelsFromDatabase()
        {
            try
            {
                string sql = $@"SELECT Model from '{TablesComboBox.SelectedItem.ToString().Replace("'", "''")}'";
                string connString = @"Data Source = C:\Users\Public\SharedLibrary\" +
                    ManufacturerComboBox.SelectedItem.ToString() + ".xml;Version=3";
                string columnName = "Model";
                _models = SQLite.ReturnList(connString, sql, columnName);
                DevicesListBox.ItemsSource = _models.OrderBy(x => x);
            }
            catch (Exception)
            {
                _models.Clear();
                DevicesListBox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Searches Full_Table of the current database. Both sides are upper-cased and the text is
        /// wrapped in % wildcards with single quotes doubled, so hd matches HD-200 and AHD. The
        /// query sorts the result, and any failure empties the list.
        /// </summary>
        private void GetModelsFromFull(string searchPattern)
        {
            try
            {
                string sql = $@"SELECT Model " + 
                    $"FROM Full_Table " + 
                    $"WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' " + 
                    $"ORDER BY Model";
                string connString = @"Data Source = C:\Users\Public\SharedLibrary\" +
                    ManufacturerComboBox.SelectedItem.ToString() + ".xml;Version=3";
                string columnName = "Model";
                _models = SQLite.ReturnList(connString, sql, columnName);
                DevicesListBox.ItemsSource = _models;
            }
            catch (Exception)
            {
                _models.Clear();
                DevicesListBox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Runs the same Full_Table search against every database in the manufacturer list except
        /// the entry named Parameters. A database that raises an SQLite error, such as one without
        /// Full_Table, is skipped. The combined list keeps each database's own order and is not
        /// sorted again, and a model held by several databases appears once per database while
        /// _searchEverywhere maps it to the first.
        /// </summary>
        private void GetModelsFromAllDatabases(string searchPattern)
        {
            List<string> result = new List<string>();
            _searchEverywhere.Clear();
            try
            {
                var items = ManufacturerComboBox.Items;
                foreach (var item in items)
                {
                    if (item.ToString() == "Parameters")
                    {
                        continue;
                    }
                    try
                    {
                    string sql = $@"SELECT Model " +
                        $"FROM Full_Table " +
                        $"WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' " +
                        $"ORDER BY Model";
                    string connString = @"Data Source = C:\Users\Public\SharedLibrary\" +
                        item + ".xml;Version=3";
                    string columnName = "Model";
                    List<string> fromDb = SQLite.ReturnList(connString, sql, columnName);
                    foreach (var model in fromDb)
                    {
                        try
                        {
                            // Add throws for a model name already present, so the first database
                            // in list order keeps the mapping and later duplicates are ignored.
                            _searchEverywhere.Add(model, item.ToString());
                            }
                        catch (Exception) { }
                    }
                    result.AddRange(fromDb);
                    }
                    catch (System.Data.SQLite.SQLiteException)
                    {
                        continue;
                    }

                }
                // The list shows results from all databases at once;
                // DevicesListBox_SelectionChanged finds each item's database through
                // _searchEverywhere.
                DevicesListBox.ItemsSource = result;
            }
            catch (Exception)
            {
                _models.Clear();
                DevicesListBox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Turns the signal checkboxes into the layer codes used in connector strings.
        /// GetConnectors keeps a connector only when its layer equals one of these codes exactly,
        /// so the codes must match the layer names stored in the databases.
        /// </summary>
        private void GetSelectedTypes()
        {
            _typeOfSignal.Clear();
            if (VideoDigitalCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("VideoD");
            }
            if (AudioDigitalCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("AudioD");
            }
            if (VideoAnalogCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("VideoA");
            }
            if (AudioAnalogCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("AudioA");
            }
            if (NetworkCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("LAN");
            }
            if (ControlCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("CTRL");
            }
            if (SyncCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Sync");
            }
            if (FibreCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Fibre");
            }
            if (PowerSupplyCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("PWR");
            }
            if (DataCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Data");
            }
            if (PoeCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("PoE");
            }
            if (RfCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("RF");
            }
            if (HybridCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Hybrid");
            }
            if (IntercomCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Intercom");
            }
        }
        /// <summary>
        /// Builds and inserts a block at a fixed point without dragging, for the schematic import.
        /// The caller's filters decide between Full and Chosen and become _typeOfSignal, and hoList
        /// and soList become numbered HARD OPTION and OPTION attributes. Location and IP come from
        /// dv, while system name, model, power and user come from the field _dv; the import passes
        /// _dv as dv, so both refer to the same device.
        /// </summary>
        public void CreateBlock(string block_name, double X, double Y, List<string> filters, Device dv, List<string> hoList, List<string> soList)
        {
            // Locking the active document is required to change it from a window event that runs
            // outside a command; the lock is held until the transaction has committed.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;

                if (doc == null) return;
                Database db = doc.Database;
                ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                    // A new BlockTableRecord is added for every insertion, named from the device
                    // name after GetBlockNameForInserting and RemoveSpecialCharacters, so each
                    // placed device has a definition of its own.
                    string b_name = NamesAndSymbols.GetBlockNameForInserting(table, block_name);

                    BlockTableRecord btr = new BlockTableRecord();
                    string rb_name = NamesAndSymbols.RemoveSpecialCharacters(b_name);
                    btr.Name = rb_name;

                    // The block table was opened for reading; UpgradeOpen makes it writable before
                    // the new definition is added.
                    table.UpgradeOpen();
                    Application.UpdateScreen();
                    ObjectId btrId = table.Add(btr);
                    // Registering the new record with the transaction makes it part of the commit,
                    // or of the rollback if the transaction ends without one.
                    tr.AddNewlyCreatedDBObject(btr, true);
                    // GetConnectors reads _typeOfSignal, so the filters must be stored before
                    // BlockEntities is called. With no filters every connector is kept.
                    _typeOfSignal = filters;
                    // BlockEntities also sets height and may change _dv, so it runs before any
                    // attribute position is worked out.
                    DBObjectCollection ents = BlockEntities(length, btrId, filters.Count() == 0 ? "Full" : "Chosen");
                    foreach (Entity ent in ents)
                    {
                        btr.AppendEntity(ent);
                        btr.Explodable = true;
                        tr.AddNewlyCreatedDBObject(ent, true);
                    }

                    // The reference goes into model space at the given point with z = 0, and its
                    // block unit is set to centimetres.
                    Point3d btrPosition = new Point3d(X, Y, 0);
                    BlockTableRecord currentSpace = (BlockTableRecord)tr.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    BlockReference br = new BlockReference(btrPosition, btrId);
                    currentSpace.AppendEntity(br);
                    br.BlockUnit = UnitsValue.Centimeters;
                    tr.AddNewlyCreatedDBObject(br, true);

                    // Add attributes to the block reference
                    AttributeDefinition attSysname = new AttributeDefinition();
                    AttributeAdd Sysname = 
                        new AttributeAdd(attSysname, 2.5, "SYSNAME", _dv.Sysname, "Device_Sysname", new Point3d(0, 3, 0), false, btr, tr, br);
                    
                    AttributeDefinition attComment = new AttributeDefinition();
                    AttributeAdd Comment = 
                        new AttributeAdd(attComment, 2, "LOCATION", dv.Location, "Comment", new Point3d(0, -height - 1 - _formConstant, 0), false, btr, tr, br);

                    AttributeDefinition attIP = new AttributeDefinition();
                    AttributeAdd IPdel = 
                        new AttributeAdd(attIP, 2, "IP", dv.IP, "Comment", new Point3d(0, -height - 4 - _formConstant, 0), false, btr, tr, br);

                    AttributeDefinition attModel = new AttributeDefinition();
                    AttributeAdd Model = new AttributeAdd(attModel, 2, "MODEL", _dv.Manufacturer + " " + _dv.Model, "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);

                    // Each hard option gets its own attribute, numbered from 1 and placed at the
                    // MODEL position; the soft options below follow the same pattern under the tag
                    // OPTION.
                    for(int i = 0; i < hoList.Count; i++)
                    {
                        AttributeDefinition newHard = new AttributeDefinition();
                        AttributeAdd newAtt = new AttributeAdd(newHard, 2, $"HARD OPTION " + (i+1).ToString(),
                                hoList.ElementAt(i), "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);
                    }

                    for (int i = 0; i < soList.Count; i++)
                    {
                        AttributeDefinition newSoft = new AttributeDefinition();
                        AttributeAdd newAtt = new AttributeAdd(newSoft, 2, $"OPTION " + (i + 1).ToString(),
                                soList.ElementAt(i), "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);
                    }

                    AttributeDefinition attPower = new AttributeDefinition();
                    // The shown power is the database value plus full_power: 45 from the database
                    // with 12.5 from options gives "57.5 W". full_power is cleared right away so a
                    // later block does not inherit it.
                    AttributeAdd Power = new AttributeAdd(attPower, 2, "POWER", (_dv.Power + full_power) + " W", "Comment", new Point3d(0, -height+2.5 - _formConstant, 0), false, btr, tr, br);
                    full_power = 0;
                    AttributeDefinition attUser = new AttributeDefinition();
                    AttributeAdd User = new AttributeAdd(attUser, 2, "USER", _dv.User, "Comment", new Point3d(0, -height-2 - _formConstant, 0), true, btr, tr, br);

                    ToList.purgeList();

                    // Committing stores the definition, its entities, the reference and the
                    // attributes together; an exception before this point leaves none of them in
                    // the drawing.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Builds a new block definition from _dv, lets the user drag it into place, then inserts a
        /// reference with attributes. filterType is "Full" to keep every connector, or "Chosen" to
        /// keep those whose layer is in _typeOfSignal. The transaction commits even when the drag
        /// is not confirmed, so the definition then stays in the drawing without a reference.
        /// </summary>
        public void CreateBlock(string block_name, string filterType)
        {

            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {

            ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;

                if (doc == null) return;
                Database db = doc.Database;
                ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                    string b_name = NamesAndSymbols.GetBlockNameForInserting(table, block_name);

                    BlockTableRecord btr = new BlockTableRecord();
                    string rb_name = NamesAndSymbols.RemoveSpecialCharacters(b_name);
                    btr.Name = rb_name;

                    table.UpgradeOpen();
                    Application.UpdateScreen();
                    ObjectId btrId = table.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);

                    // BlockEntities runs the hard-options dialog when needed, sets height and may
                    // change _dv, so it comes before the drag and before any attribute is placed.
                    DBObjectCollection ents = BlockEntities(length, btrId, filterType);
                    foreach (Entity ent in ents)
                    {
                        btr.AppendEntity(ent);
                        btr.Explodable = true;
                        tr.AddNewlyCreatedDBObject(ent, true);
                    }
                    // DragMe returns the prompt result and the chosen point through btrPosition;
                    // the reference and its attributes are only added when the prompt ends with
                    // OK.
                    blockJig = new MyBlockJig();
                    Point3d btrPosition;
                    PromptResult result = blockJig.DragMe(btr.ObjectId,
                        out btrPosition);
                    if (result.Status == PromptStatus.OK)
                    {
                        BlockTableRecord currentSpace = (BlockTableRecord)tr.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        BlockReference br = new BlockReference(btrPosition, btrId);
                        currentSpace.AppendEntity(br);
                        br.BlockUnit = UnitsValue.Centimeters;
                        tr.AddNewlyCreatedDBObject(br, true);

                        // Add attributes to the block reference
                        AttributeDefinition attSysname = new AttributeDefinition();
                        AttributeAdd Sysname =
                            new AttributeAdd(attSysname, 2.5, "SYSNAME", _dv.Sysname, "Device_Sysname", new Point3d(0, 3, 0), false, btr, tr, br);

                        AttributeDefinition attComment = new AttributeDefinition();
                        AttributeAdd Comment =
                            new AttributeAdd(attComment, 2, "LOCATION", "COMM1", "Comment", new Point3d(0, -height - 1 - _formConstant, 0), false, btr, tr, br);

                        AttributeDefinition attIP = new AttributeDefinition();
                        AttributeAdd IPdel =
                            new AttributeAdd(attIP, 2, "IP", "", "Comment", new Point3d(0, -height - 4 - _formConstant, 0), false, btr, tr, br);

                        AttributeDefinition attModel = new AttributeDefinition();
                        AttributeAdd Model = new AttributeAdd(attModel, 2, "MODEL", _dv.Manufacturer + " " + _dv.Model, "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);

                        // The list held by the static ToList holder is written out as numbered
                        // HARD OPTION attributes, then emptied and purged below so the next block
                        // starts with none.
                        var hoList = ToList.getList();

                        for (int i = 0; i < hoList.Count; i++)
                        {
                            AttributeDefinition newHard = new AttributeDefinition();
                            AttributeAdd newAtt = new AttributeAdd(newHard, 2, $"HARD OPTION " + (i + 1).ToString(),
                                    hoList.ElementAt(i), "Comment", new Point3d(0, -height - 11 - _formConstant, 0), true, btr, tr, br);
                        }

                        // For devices with soft options, a modal dialog is given the open
                        // definition, transaction and reference before anything is committed.
                        if (_dv.SoftOptions.Contains("Yes"))
                        {
                            Options_form(manufacturer, model, btr, tr, br, Database);
                        }

                        AttributeDefinition attPower = new AttributeDefinition();
                        // The device's power plus full_power is written as text with a W suffix,
                        // and full_power is reset right after.
                        AttributeAdd Power = new AttributeAdd(attPower, 2, "POWER", (_dv.Power + full_power) + " W", "Comment", new Point3d(0, -height + 2.5 - _formConstant, 0), false, btr, tr, br);
                        full_power = 0;
                        AttributeDefinition attUser = new AttributeDefinition();
                        AttributeAdd User = new AttributeAdd(attUser, 2, "USER", _dv.User, "Comment", new Point3d(0, -height - 2 - _formConstant, 0), true, btr, tr, br);

                        hoList.RemoveRange(0, hoList.Count());
                        ToList.purgeList();
                    }

                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Creates the entities of a block body in this order: resolve hard options, parse and
        /// filter connectors, set height, draw the square border for square forms, then for each
        /// connector unit add a type label, a note label and a stub line on its side, and finally
        /// add the manufacturer and model labels. Inputs go on the left and outputs on the right,
        /// one row per unit, counted separately for each side. The returned entities are not yet in
        /// the database; the caller appends them to the definition.
        /// </summary>
        private DBObjectCollection BlockEntities (double length, ObjectId btrId, string filterType)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            DBObjectCollection ents = new DBObjectCollection();
            
            // For devices with hard options a modal dialog runs before anything is parsed;
            // afterwards INs and OUTs are replaced with the strings held by Change_In_Out, and
            // full_power takes the number held by ChangeVariable.
            if(_dv.HardOptions.Contains("Yes"))
            {
                Hard_Options_wpf(_dv.Manufacturer, _dv.Model, Database, _dv.INs, _dv.OUTs);
                _dv.INs = Change_In_Out.getConn_In();
                _dv.OUTs = Change_In_Out.getConn_Out();
                full_power = ChangeVariable.getValueDouble();
            }

            // Both sides use the same filter mode, so an unticked signal type disappears from
            // inputs and outputs alike.
            List<Connector> listIns = GetConnectors(_dv.INs, filterType);
            List<Connector> listOuts = GetConnectors(_dv.OUTs, filterType);

            // Sizing happens after filtering, so the body fits only the connectors that are
            // actually drawn.
            BlockHeight(listIns, listOuts);

            // Only forms whose name contains Square get an outline; other forms get the connector
            // labels and stubs without a border.
            if (_dv.BlockForm.Contains("Square")) BordersSquare(ents);

            // Rows are 4 units apart starting 6 below the insertion point: row i's stub is at y =
            // -6 - 4i, its type label 0.5 above and its note 0.6 below. A connector with quantity
            // 3 takes three consecutive rows.
            int i = 0;
            foreach (var e in listIns)
            {
                for (int j = 0; j < Convert.ToInt32(e.Quantity); j++)
                {
                    // Input type labels end at x = -17, just outside the body edge, and input
                    // notes start at x = -15 inside it.
                    AddAttributeDefinition(e.Layer, 1.6, new Point3d(-length - 1,
                        (-6 - (i * 4)) + 0.5, 0), "IN", e.ConnectorInfo, e.ConnectorInfo, "Type", ents);
                    // With more than one unit the note text gets the unit number: description Out
                    // with quantity 2 gives Out1 and Out2, while the tag stays Out for both.
                    if (Convert.ToInt32(e.Quantity) > 1)
                    {
                        AddAttributeDefinition(e.Layer + "_Note", 1.8, new Point3d(-length + 1, (-6 - (i * 4)) - 0.6, 0), "IN", e.Description, e.Description + (j+1).ToString(), "Description", ents);
                    }
                    else
                    {
                        AddAttributeDefinition(e.Layer + "_Note", 1.8, new Point3d(-length + 1, (-6 - (i * 4)) - 0.6, 0), "IN", e.Description, e.Description, "Description", ents);
                    }
                    // The stub is drawn on the connector's layer with _Conn appended, at the same
                    // row index as its labels.
                    ConnectorLines(ents, e.Layer, "IN", i);
                    i++;
                }
            }

            // Output rows restart at 0, so both sides start at the same height and the taller side
            // decides the body height.
            i = 0;
            foreach (var e in listOuts)
            {
                for (int j = 0; j < Convert.ToInt32(e.Quantity); j++)
                {
                    // Output type labels start at x = 17 just outside the body, and output notes
                    // end at x = 15 inside it, mirroring the inputs.
                    AddAttributeDefinition(e.Layer, 1.6, new Point3d(length + 1,
                    (-6 - (i * 4)) +0.5, 0), "OUT", e.ConnectorInfo, e.ConnectorInfo, "Type", ents);
                    if (Convert.ToInt32(e.Quantity) > 1)
                    {
                        AddAttributeDefinition(e.Layer + "_Note", 1.8, new Point3d(length-1, (-6 - (i * 4)) - 0.6, 0), "OUT", e.Description, e.Description + (j + 1).ToString(), "Description", ents);
                    }
                    else
                    {
                        AddAttributeDefinition(e.Layer + "_Note", 1.8, new Point3d(length-1, (-6 - (i * 4)) - 0.6, 0), "OUT", e.Description, e.Description, "Description", ents);
                    }
                    ConnectorLines(ents, e.Layer, "OUT", i);
                    i++;
                }
            }

            // The manufacturer and model labels are added last, after all connector entities.
            mod_manuf_attribute(ents, db);

            return ents;
        }

        /// <summary>
        /// Turns a backslash-separated connector string into Connector objects using
        /// _connectorsRegex. In Full mode every entry is kept; in any other mode an entry is kept
        /// only if its layer is in _typeOfSignal, so that field must be set before this runs. A
        /// string with no match gives an empty list.
        /// </summary>
        private List<Connector> GetConnectors(string connectors, string filterType)
        {
            List<Connector> list = new List<Connector>();

            if (_connectorsRegex.IsMatch(connectors))
            {
                MatchCollection collection = _connectorsRegex.Matches(connectors);

                foreach (Match match in collection)
                {
                    // Each match is matched again on its own text to read the groups; the groups
                    // come out the same as those of the match itself.
                    Match innerMatch = _connectorsRegex.Match(match.Value);
                    Connector c = new Connector();
                    c.Layer = innerMatch.Groups[2].Value;
                    // Quantity stays text here and is turned into a number by BlockHeight and
                    // BlockEntities; group 4 only matches digits.
                    c.Quantity = innerMatch.Groups[4].Value;
                    c.ConnectorInfo = innerMatch.Groups[6].Value;
                    c.Description = innerMatch.Groups[10].Value;
                    if (filterType == "Full")
                    {
                        list.Add(c);
                    }
                    else
                    {
                        // The comparison is exact and case-sensitive, so layer LAN is kept for the
                        // code LAN but not for lan.
                        if (_typeOfSignal.Contains(c.Layer)) list.Add(c);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Sizes the body from the busier side: height = 4 × (larger total quantity) + 8. With 3
        /// input units and 5 output units it is 5 × 4 + 8 = 28, so the border spans y = 2 down to
        /// -26 and the last output row, at -22, fits inside. With no connectors the height is 8.
        /// </summary>
        private void BlockHeight(List<Connector> listIns, List<Connector> listOuts)
        {
            int insum = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            int outsum = listOuts.Sum(x => Convert.ToInt32(x.Quantity));

            height = insum < outsum ? outsum * 4 + 8 : insum * 4 + 8;
        }

        /// <summary>
        /// Adds a constant attribute definition used as fixed label text. Input types and output
        /// notes are right-aligned at the given point, while input notes and output types start at
        /// it. Right alignment is set through HorizontalMode with AlignmentPoint; left-aligned text
        /// uses Position.
        /// </summary>
        private void AddAttributeDefinition(string layer, double textSize, Point3d position, string side, string tag, string textString, string type, DBObjectCollection ents)
        {
            AttributeDefinition att = new AttributeDefinition();

            att.Tag = tag;
            // A failure to assign the layer is ignored, and the definition is still built and
            // added.
            try
            {
                att.Layer = layer;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            att.TextString = textString;
            att.Height = textSize;
            if (side == "IN")
            {
                if (type == "Type")
                {
                    att.HorizontalMode = TextHorizontalMode.TextRight;
                    att.AlignmentPoint = position;
                }
                else
                {
                    att.Position = position;
                }
            }
            else
            {
                if (type == "Type")
                {
                    att.Position = position;
                }
                else
                {
                    att.HorizontalMode = TextHorizontalMode.TextRight;
                    att.AlignmentPoint = position;
                }
            }
            // A constant attribute keeps its text in the definition, so every reference shows the
            // same value and none is prompted for on insertion.
            att.Constant = true;
            att.Verifiable = true;

            ents.Add(att);
        }

        /// <summary>
        /// Draws the body outline as four separate lines from x = -length to length and from y = 2
        /// down to -height + 2. The loop pairs each corner with the one before it, starting with
        /// the last and the first, so the edges are 3-0, 0-1, 1-2 and 2-3 and the outline closes.
        /// </summary>
        private void BordersSquare(DBObjectCollection ents)
        {
            Point3d[] pts = new Point3d[]
            {
                new Point3d(-length, -height+2, 0), new Point3d(length, -height + 2, 0),
                new Point3d(length, 2, 0), new Point3d(-length, 2, 0)
            };
            for (int i = pts.GetUpperBound(0), j = 0; j <= pts.GetUpperBound(0); i = j++)
            {
                Line line = new Line(pts[i], pts[j]);
                try
                {
                    // The border goes on the Device_Border layer with lineweight taken from that
                    // layer; a failed layer assignment is ignored.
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
        /// Adds the centred manufacturer and model labels near the top of the body, at y = -0.8 and
        /// y = -3.5, both locked in position. Names longer than 15 characters use text height 1.5
        /// instead of 2; a null name is caught and the label keeps height 2.
        /// </summary>
        private void mod_manuf_attribute(DBObjectCollection ents, Database db)
        {
            AttributeDefinition attManuf = new AttributeDefinition();
            attManuf.Tag = "MANUFACTURER";
            try
            {
                attManuf.Layer = "Device_Manuf";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            Point3d manufLoc = new Point3d(0, -0.8, 0);
            attManuf.HorizontalMode = TextHorizontalMode.TextCenter;
            attManuf.AlignmentPoint = manufLoc;
            attManuf.TextString = _dv.Manufacturer;
            attManuf.Constant = true;
            attManuf.LockPositionInBlock = true;

            attManuf.Height = 2;
            attManuf.TextString = _dv.Manufacturer;
            try
            {
                if (_dv.Manufacturer.Length > 15) attManuf.Height = 1.5;
            }
            catch (Exception) { }
            ents.Add(attManuf);

            // A model of "No" is replaced by the string held in ChangeVariable, which is then
            // cleared; because the replacement is written to _dv.Model, it also appears in the
            // MODEL attribute that CreateBlock adds.
            if (_dv.Model.Equals("No"))
            {
                _dv.Model = ChangeVariable.getValueString();
                ChangeVariable.purgeValueString();
            }
            
            AttributeDefinition attModel = new AttributeDefinition();
            attModel.Tag = "MODEL";
            try
            {
                attModel.Layer = "Device_Model";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            attModel.TextString = _dv.Model;
            Point3d modelLoc = new Point3d(0, -3.5, 0);
            attModel.HorizontalMode = TextHorizontalMode.TextCenter;
            attModel.AlignmentPoint = modelLoc;
            // The model label takes the drawing's current text style; the manufacturer label sets
            // none and keeps the default.
            attModel.TextStyleId = db.Textstyle;
            attModel.LockPositionInBlock = true;
            attModel.Constant = true;

            attModel.Height = 2;
            try
            {
                if (_dv.Model.Length > 15) attModel.Height = 1.5;
            }
            catch (Exception) { }
            ents.Add(attModel);

        }
        /// <summary>
        /// Draws one 6-unit stub per connector row on the connector's layer with _Conn appended,
        /// going left from x = -length for inputs and right from x = length for outputs, at y = -6
        /// - 4j. Callers pass only IN or OUT as side.
        /// </summary>
        private void ConnectorLines(DBObjectCollection ents, string layer, string side, int j)
        {
            Line line = null;
            if (side == "IN")
            {
                Point3d p1d = new Point3d(-length, -6 - (j * 4), 0);
                Point3d p2d = new Point3d(-length - 6, -6 - (j * 4), 0);
                line = new Line(p1d, p2d);
            }
            else if (side == "OUT")
            {
                Point3d p1d = new Point3d(length, -6 - (j * 4), 0);
                Point3d p2d = new Point3d(length + 6, -6 - (j * 4), 0);
                line = new Line(p1d, p2d);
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
        /// Opens the hard-options dialog modally for the device in _dv with its current IN and OUT
        /// strings; BlockEntities reads the results from static holders after the dialog closes.
        /// </summary>
        private void Hard_Options_wpf(string manufacturer, string model, string Database, string Ins, string Outs)
        {
            HardOptions_wpf ho = new HardOptions_wpf(_dv.Manufacturer, _dv.Model, Database, Ins, Outs);

            ho.ShowDialog();
        }
        /// <summary>
        /// Opens the soft-options dialog modally, passing the open block parts, this window's
        /// height and the database name; it returns only when the dialog closes.
        /// </summary>
        private void Options_form(string manufacturer, string model, BlockTableRecord btr, Transaction tr, BlockReference insert, string Database)
        {
            SoftOptions_wpf so = new SoftOptions_wpf(_dv.Manufacturer, _dv.Model, btr, tr, insert, this.Height, Database);

            so.ShowDialog();
        }
        
        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Sets all fourteen signal boxes to the state of the select-all box. Each box whose state
        /// changes raises its Checked or Unchecked handler, so the preview is redrawn once per
        /// changed box.
        /// </summary>
        private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if(SelectAllCheckBox.IsChecked == true)
            {
                VideoDigitalCheckBox.IsChecked = true;
                AudioDigitalCheckBox.IsChecked = true;
                VideoAnalogCheckBox.IsChecked = true;
                AudioAnalogCheckBox.IsChecked = true;
                NetworkCheckBox.IsChecked = true;
                ControlCheckBox.IsChecked = true;
                FibreCheckBox.IsChecked = true;
                SyncCheckBox.IsChecked = true;
                PowerSupplyCheckBox.IsChecked = true;
                DataCheckBox.IsChecked = true;
                PoeCheckBox.IsChecked = true;
                RfCheckBox.IsChecked = true;
                HybridCheckBox.IsChecked = true;
                IntercomCheckBox.IsChecked = true;

            }
            else
            {
                VideoDigitalCheckBox.IsChecked = false;
                AudioDigitalCheckBox.IsChecked = false;
                VideoAnalogCheckBox.IsChecked = false;
                AudioAnalogCheckBox.IsChecked = false;
                NetworkCheckBox.IsChecked = false;
                ControlCheckBox.IsChecked = false;
                FibreCheckBox.IsChecked = false;
                SyncCheckBox.IsChecked = false;
                PowerSupplyCheckBox.IsChecked = false;
                DataCheckBox.IsChecked = false;
                PoeCheckBox.IsChecked = false;
                RfCheckBox.IsChecked = false;
                HybridCheckBox.IsChecked = false;
                IntercomCheckBox.IsChecked = false;

            }
        }
        /// <summary>
        /// Every Checked and Unchecked handler in this group does the same work: rebuild
        /// _typeOfSignal from all fourteen boxes and redraw the preview of _dv with it.
        /// </summary>
        private void VideoDigitalCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void VideoAnalogCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void AudioDigitalCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void AudioAnalogCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void NetworkCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void ControlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void SyncCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void FibreCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void DataCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void PowerSupplyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void PoeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void RfCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void HybridCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void IntercomCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        /// <summary>
        /// The Unchecked handlers mirror the Checked ones, so clearing a box removes its signal
        /// type from the preview at once.
        /// </summary>
        private void VideoDigitalCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void VideoAnalogCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void AudioDigitalCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void AudioAnalogCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void NetworkCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void ControlCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void SyncCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void FibreCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void DataCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }
        private void PowerSupplyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void PoeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void RfCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void HybridCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        private void IntercomCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
            CanvasClass.CanvasDraw(_dv, this.BlockCanvas, _typeOfSignal);
        }

        /// <summary>
        /// Constructing MoveComm is the whole action here; the window is hidden while that runs and
        /// shown again afterwards. Nothing happens when no drawing is open.
        /// </summary>
        private void Move_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            this.Hide();
            MoveComm mc = new MoveComm();
            this.Show();
        }
        /// <summary>
        /// Constructing MoveAttInBlock is the whole action; the window is hidden while it runs and
        /// shown again afterwards.
        /// </summary>
        private void MoveAtt_BTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            this.Hide();
            MoveAttInBlock mai = new MoveAttInBlock();
            this.Show();
        }

        /// <summary>
        /// Runs only when _winFrm3 is null; any exception from the ChC constructor is shown in a
        /// message box, and the window is shown again either way.
        /// </summary>
        private void ChangeConnectorsBTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            if (_winFrm3 == null)
            {
                this.Hide();
                try
                {
                    ChC _winFrm3 = new ChC();
                }
                catch (Exception eex)
                {
                    MessageBox.Show(eex.Message);
                }
                this.Show();
            }
        }

        /// <summary>
        /// Opens the filter-changing dialog modally while this window is hidden; the dialog is only
        /// created when _winFrm2 is null.
        /// </summary>
        private void ChangeFiltersBTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            this.Hide();
            if (_winFrm2 == null)
            {
                ChangeFilters_wpf CF = new ChangeFilters_wpf();
                CF.ShowDialog();
            }
            this.Show();
        }

        /// <summary>
        /// Opens the rename dialog modally with this window hidden, closes it once it returns, then
        /// shows this window again.
        /// </summary>
        private void Rename_BTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            this.Hide();
            RenameSysnameAndIP_wpf ra = new RenameSysnameAndIP_wpf();
            ra.ShowDialog();
            ra.Close();
            this.Show();

        }

        /// <summary>
        /// Opens the link with the shell's default handler and marks the event handled in both
        /// cases; if the start fails, a message names the address instead.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Sorry, " + e.Uri.ToString() + " is not available now :(");
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lets the user pick several drawing files; the list is stored in _dwgFiles and passed to
        /// SymbolUpdate, which refills the DWG grid. Cancelling the dialog leaves grid and list
        /// unchanged.
        /// </summary>
        private void ExternalSourcesDWGBTN_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.DefaultExt = ".dwg";
            openFileDialog.Filter = "Drawing documents (.dwg)|*.dwg";
            openFileDialog.Multiselect = true;
            var result = openFileDialog.ShowDialog();
            List<string> files = new List<string>();
            if (result == true)
            {
                files = openFileDialog.FileNames.ToList();
                _dwgFiles = files;
                svm.SymbolUpdate(files);
            }
        }
        /// <summary>
        /// Inserts a block for each selected row of the DWG grid, using the row's system name
        /// instead of the naming dialog and the filters from the DWG tab. Rows marked Not In
        /// Database are collected and listed afterwards. An exception stops the loop at that row,
        /// and the grid is refreshed from _dwgFiles at the end.
        /// </summary>
        private void SubmitImportDWGsBTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            AutoCADLayers.AddLayers();

            // The import tabs have their own signal boxes, read by name through
            // GetSelectedTypesReflection instead of GetSelectedTypes.
            _typeOfSignal = GetSelectedTypesReflection("DWGs");

            this.Hide();

            List<string> notInDatabase = new List<string>();
            foreach (Symbol item in ImportDWGsDevicesDataGrid.SelectedItems)
            {
                // The row's Model text holds the manufacturer as its first word and the model as
                // the rest: "Brand X100 Pro" gives manufacturer Brand and model X100 Pro. A single
                // word gives an empty model.
                var manufacturer = item.Model.Split(' ').ElementAt(0);
                var modelList = item.Model.Split(' ').ToList().GetRange(1, item.Model.Split(' ').Length - 1);
                var model = string.Join(" ", modelList);
                
                if (item.State == "Not In Database")
                {
                    notInDatabase.Add(item.Sysname);
                }
                else
                {
                    try
                    {
                        // The manufacturer names the database used for this device and for the
                        // option dialogs it may open.
                        Database = manufacturer;
                        _dv = SQLite.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);
                        // The system name comes from the drawing row, so no naming dialog or
                        // numbering is used on this path.
                        _dv.Sysname = item.Sysname;

                        if (_dv.BlockForm.Contains("Square")) _formConstant = 0;
                        // As in the submit handler, no ticked box on the tab keeps every
                        // connector, and any ticked box keeps only the chosen types.
                        if (_typeOfSignal.Count() == 0)
                        {
                            CreateBlock(_dv.FullName, "Full");
                        }
                        else
                        {
                            CreateBlock(_dv.FullName, "Chosen");
                        }
                    }
                    catch (Exception)
                    {
                        this.Show();
                        break;
                    }
                    ed.UpdateScreen();
                    ed.Regen();
                }

            }
            // The grid is rebuilt from the same files after the loop, so row states reflect the
            // blocks just placed.
            svm.SymbolUpdate(_dwgFiles);
            this.Show();
            if(notInDatabase.Count > 0)
            {
                MessageBox.Show(this, $"These devices are not in database: {string.Join(", ", notInDatabase)}");
            }
        }
        /// <summary>
        /// Reads the fourteen signal boxes of one import tab; pattern forms the middle of each
        /// box's name, so "Excel" finds NetworkImportExcelCheckBox. The codes are the same as those
        /// from GetSelectedTypes, which is what GetConnectors compares against.
        /// </summary>
        private List<string> GetSelectedTypesReflection(string pattern)
        {
            List<string> values = new List<string>();
            CheckBox vd = this.FindName($"VideoDigitalImport{pattern}CheckBox") as CheckBox;
            CheckBox va = this.FindName($"VideoAnalogImport{pattern}CheckBox") as CheckBox;
            CheckBox ad = this.FindName($"AudioDigitalImport{pattern}CheckBox") as CheckBox;
            CheckBox aa = this.FindName($"AudioAnalogImport{pattern}CheckBox") as CheckBox;
            CheckBox nt = this.FindName($"NetworkImport{pattern}CheckBox") as CheckBox;
            CheckBox ct = this.FindName($"ControlImport{pattern}CheckBox") as CheckBox;
            CheckBox sy = this.FindName($"SyncImport{pattern}CheckBox") as CheckBox;
            CheckBox fb = this.FindName($"FibreImport{pattern}CheckBox") as CheckBox;
            CheckBox bt = this.FindName($"DataImport{pattern}CheckBox") as CheckBox;
            CheckBox pw = this.FindName($"PowerSupplyImport{pattern}CheckBox") as CheckBox;
            CheckBox po = this.FindName($"PoeImport{pattern}CheckBox") as CheckBox;
            CheckBox rf = this.FindName($"RfImport{pattern}CheckBox") as CheckBox;
            CheckBox hy = this.FindName($"HybridImport{pattern}CheckBox") as CheckBox;
            CheckBox it = this.FindName($"IntercomImport{pattern}CheckBox") as CheckBox;

            if (vd.IsChecked == true)
            {
                values.Add("VideoD");
            }
            if (va.IsChecked == true)
            {
                values.Add("VideoA");
            }
            if (ad.IsChecked == true)
            {
                values.Add("AudioD");
            }
            if (aa.IsChecked == true)
            {
                values.Add("AudioA");
            }
            if (nt.IsChecked == true)
            {
                values.Add("LAN");
            }
            if (ct.IsChecked == true)
            {
                values.Add("CTRL");
            }
            if (sy.IsChecked == true)
            {
                values.Add("Sync");
            }
            if (fb.IsChecked == true)
            {
                values.Add("Fibre");
            }
            if (bt.IsChecked == true)
            {
                values.Add("Data");
            }
            if (pw.IsChecked == true)
            {
                values.Add("PWR");
            }
            if (po.IsChecked == true)
            {
                values.Add("PoE");
            }
            if (rf.IsChecked == true)
            {
                values.Add("RF");
            }
            if (hy.IsChecked == true)
            {
                values.Add("Hybrid");
            }
            if (it.IsChecked == true)
            {
                values.Add("Intercom");
            }
            return values;
        }

        /// <summary>
        /// Refreshes the DWG grid from the last chosen files without a new file dialog.
        /// </summary>
        private void ExternalSourcesCheckDWGsBTN_Click(object sender, RoutedEventArgs e)
        {
            svm.SymbolUpdate(_dwgFiles);
        }

        /// <summary>
        /// Lets the user pick one spreadsheet, stores it in _excelFile and loads its rows into the
        /// Excel grid; cancelling changes nothing.
        /// </summary>
        private void ExternalSourcesExcelTN_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "Excel documents (.xlsx)|*.xlsx";
            var result = openFileDialog.ShowDialog();
            string file = "";
            if (result == true)
            {
                file = openFileDialog.FileName;
                _excelFile = file;
                eivm.ExcelItemUpdate(file);
            }


        }
        /// <summary>
        /// Reloads the Excel grid from the last chosen spreadsheet.
        /// </summary>
        private void ExternalSourcesCheckExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            eivm.ExcelItemUpdate(_excelFile);
        }

        /// <summary>
        /// Like the DWG import, but each row goes through the naming dialog, seeded with the row's
        /// Quantity, and may insert several numbered blocks. Cancelling the dialog ends the whole
        /// import at once: later rows are not processed and the grid is not refreshed.
        /// </summary>
        private void SubmitImportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            AutoCADLayers.AddLayers();

            _typeOfSignal = GetSelectedTypesReflection("Excel");

            this.Hide();

            List<string> notInDatabase = new List<string>();
            foreach (ExcelItem item in ImportExcelDevicesDataGrid.SelectedItems)
            {
                var manufacturer = item.Model.Split(' ').ElementAt(0);
                var modelList = item.Model.Split(' ').ToList().GetRange(1, item.Model.Split(' ').Length - 1);
                var model = string.Join(" ", modelList);

                if (item.State == "Not In Database")
                {
                    // Missing rows are listed by model here, while the other two imports list them
                    // by system name.
                    notInDatabase.Add(item.Model);
                }
                else
                {
                    try
                    {
                        Database = manufacturer;
                        _dv = SQLite.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);
                        string sysname = _dv.Sysname;
                        // The third argument passes the row's quantity, so the dialog starts with
                        // the count from the spreadsheet.
                        CheckUniqueNameMultiple nm = new CheckUniqueNameMultiple(sysname, Unique_Checkbox.IsChecked.Value, item.Quantity.ToString());
                        var result = nm.ShowDialog();
                        if (nm.DialogResult != true)
                        {
                            this.Show();
                            return;
                        }

                        int quantity = Convert.ToInt32(nm.ReturnQuantity());

                        // The number of blocks is the dialog's quantity, which starts at the
                        // spreadsheet row's Quantity.
                        for (int k = 0; k < quantity; k++)
                        {
                            _dv = SQLite.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);
                            // If the dialog's number is not an integer, numbering falls back to
                            // starting at 01, so copies get 01, 02, 03 and so on; unlike the
                            // submit button, every copy is still inserted.
                            string num_0 = "01";
                            try
                            {
                                num_0 = (Convert.ToInt32(nm.ReturnNumber()) + k).ToString("D2");
                            }
                            catch (Exception) 
                            {
                                num_0 = (Convert.ToInt32(num_0) + k).ToString("D2");
                            }
                            // The block's system name is the dialog's base name followed by the
                            // two-digit number.
                            _dv.Sysname = $"{nm.ReturnSysname()}{num_0}";

                            if (_dv.BlockForm.Contains("Square")) _formConstant = 0;
                            if (_typeOfSignal.Count() == 0)
                            {
                                CreateBlock(_dv.FullName, "Full");
                                try
                                {
                                    var result2 = ed.SelectLast();
                                    SelectionSet _buffer = result2.Value;
                                    foreach (SelectedObject s in _buffer)
                                    {
                                        if (s.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            AttributesProperties.AttributesPropertiesPosition(s.ObjectId);
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }
                            else
                            {
                                CreateBlock(_dv.FullName, "Chosen");
                                try
                                {
                                    var result2 = ed.SelectLast();
                                    SelectionSet _buffer = result2.Value;
                                    foreach (SelectedObject s in _buffer)
                                    {
                                        if (s.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            AttributesProperties.AttributesPropertiesPosition(s.ObjectId);
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }

                            ed.UpdateScreen();
                            ed.Regen();
                        }
                    }
                    catch (Exception)
                    {
                        // A failure refreshes the grid, shows the window and stops at that row.
                        eivm.ExcelItemUpdate(_excelFile);
                        this.Show();
                        break;
                    }
                    ed.UpdateScreen();
                    ed.Regen();
                }

            }
            eivm.ExcelItemUpdate(_excelFile);
            this.Show();
            if (notInDatabase.Count > 0)
            {
                MessageBox.Show(this, $"These devices are not in database: {string.Join(", ", notInDatabase)}");
            }
        }

        /// <summary>
        /// Same flow as the DWG import for rows of the second spreadsheet grid: system names come
        /// from the rows, filters from the ExcelSM tab, and the grid is rebuilt from _excelFileSM
        /// at the end.
        /// </summary>
        private void SubmitImportExcelSMBTN_Click(object sender, RoutedEventArgs e)
        {
            AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            AutoCADLayers.AddLayers();

            _typeOfSignal = GetSelectedTypesReflection("ExcelSM");

            this.Hide();

            List<string> notInDatabase = new List<string>();
            foreach (SMExcelItem item in ImportExcelSMDevicesDataGrid.SelectedItems)
            {
                var manufacturer = item.Model.Split(' ').ElementAt(0);
                var modelList = item.Model.Split(' ').ToList().GetRange(1, item.Model.Split(' ').Length - 1);
                var model = string.Join(" ", modelList);

                if (item.State == "Not In Database")
                {
                    notInDatabase.Add(item.Sysname);
                }
                else
                {
                    try
                    {
                        Database = manufacturer;
                        _dv = SQLite.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);

                        _dv.Sysname = item.Sysname;

                        if (_dv.BlockForm.Contains("Square")) _formConstant = 0;
                        if (_typeOfSignal.Count() == 0)
                        {
                            CreateBlock(_dv.FullName, "Full");
                        }
                        else
                        {
                            CreateBlock(_dv.FullName, "Chosen");
                        }
                    }
                    catch (Exception)
                    {
                        this.Show();
                        break;
                    }
                    ed.UpdateScreen();
                    ed.Regen();
                }

            }
            seivm.ExcelItemUpdate(_excelFileSM);
            this.Show();
            if (notInDatabase.Count > 0)
            {
                MessageBox.Show(this, $"These devices are not in database: {string.Join(", ", notInDatabase)}");
            }
        }

        /// <summary>
        /// Lets the user pick the spreadsheet for the second grid, stores it in _excelFileSM and
        /// loads its rows; cancelling changes nothing.
        /// </summary>
        private void ExternalSourcesExcelSMTN_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "Excel documents (.xlsx)|*.xlsx";
            var result = openFileDialog.ShowDialog();
            string file = "";
            if (result == true)
            {
                file = openFileDialog.FileName;
                _excelFileSM = file;
                seivm.ExcelItemUpdate(file);
            }
        }

        /// <summary>
        /// Reloads the second spreadsheet grid from the last chosen file.
        /// </summary>
        private void ExternalSourcesCheckExcelSMBTN_Click(object sender, RoutedEventArgs e)
        {
            seivm.ExcelItemUpdate(_excelFileSM);
        }

        /// <summary>
        /// After a Yes, closes this window and starts the database manager from its fixed install
        /// folder. If the program cannot be started, the resulting Win32Exception leads to a second
        /// question offering to open the support page in the browser.
        /// </summary>
        private void GalririoBmBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(this, $"Do you want to open GALRIRIO Database Manager?\nBELDAVIO will be closed to avoid databases issues.\n" +
                $"Please, do not forget to sync your databases after work.", "Information", MessageBoxButton.YesNo);
            if(result == MessageBoxResult.Yes)
            {
                try
                {
                    this.Close();
                    Process.Start(@"C:\Program Files (x86)\GALRIRIO Database Manager\BELDAVIO_Base_Manager.exe");
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    MessageBoxResult result2 = MessageBox.Show(this, $"It seems that you do not have GALRIRIO Database Manager installed.\nDefault path is C:\\Program Files (x86)\\GALRIRIO Database Manager\nOpen our web-site to download the software?", "Information", MessageBoxButton.YesNo);
                    if (result2 == MessageBoxResult.Yes)
                    {
                        Process.Start(@"https://www.cadparts.example/support");
                    }
                }
            }
        }


        /// <summary>
        /// Builds a drawing from a schematic spreadsheet read by GetVisioData, in two transactions.
        /// The first pass places racks, device blocks, cable polylines, cable labels and panels at
        /// the coordinates in the sheet; the second builds rack elevation blocks for devices and
        /// panels whose location names a rack unit. Each item runs in its own try block, so a
        /// failing item is skipped and the rest still go in. Nothing happens if the file dialog is
        /// cancelled.
        /// </summary>
        private void VisioExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "Excel documents (.xlsx)|*.xlsx";
            var result = openFileDialog.ShowDialog();
            string file = "";
            if (result == true)
            {
                file = openFileDialog.FileName;

                List<GalririoItemCoordinates> galririoItems = Visio.Visio.GetVisioData(file);
                AutoCADDocument doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                AutoCADLayers.AddLayers();
                using (doc.LockDocument())
                {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                   OpenMode.ForWrite) as BlockTableRecord;
                    // System names of cables already drawn, so the later rows of the same cable
                    // are not drawn again.
                    List<string> sysnameCables = new List<string>();
                    foreach (var item in galririoItems)
                    {
                        try
                        {
                            if (item.Type == "Rack")
                            {
                                Regex regex = new Regex(@"(.+)(, )(width )(\d+)(, )(\d+)( units)(, )(depth )(\d+)");
                                var match = regex.Match(item.Description);
                                double unitSize = 4.4;
                                string sysname = item.Sysname;

                                double rackWidth = Convert.ToDouble(match.Groups[4].Value);
                                double units = Convert.ToDouble(match.Groups[6].Value);
                                
                                double depth = Convert.ToDouble(match.Groups[10].Value);
                                // The rack row's Model field holds the view to draw: Front, Rear
                                // or Side; any other value draws nothing for that row.
                                string side = item.Model;
                                if(side == "Front")
                                {
                                    RackFront rackFront = new RackFront(units, sysname, unitSize, rackWidth/10, depth, false, depth.ToString(), item.X, item.Y);
                                    
                                }
                                else if (side == "Rear")
                                {
                                    RackRear rackRear = new RackRear(units, sysname, unitSize, rackWidth / 10, depth, false, depth.ToString(), item.X, item.Y);

                                }
                                else if (side == "Side")
                                {
                                    RackSide rackSide = new RackSide(units, sysname, unitSize, depth/10, depth, false, depth.ToString(), item.X, item.Y);

                                }

                            }
                            if (item.Type == "Device")
                            {
                                // Device rows carry their own filter list; it is stored in
                                // _typeOfSignal here, and the CreateBlock overload stores it again
                                // before filtering connectors.
                                _typeOfSignal = item.Filters;
                                _dv = SQLite.GetDeviceInfo(item.Manufacturer, "Full_Table", item.Manufacturer, item.Model);
                                _dv.Sysname = item.Sysname;
                                // Hard and soft options are set to No so BlockEntities opens no
                                // hard-options dialog; the options listed in the sheet are applied
                                // below instead.
                                _dv.HardOptions = "No";
                                _dv.SoftOptions = "No";
                                _dv.Location = item.Location;
                                _dv.IP = item.IP;
                                // A missing IP is stored as an empty string, so the IP attribute
                                // always gets text.
                                if (String.IsNullOrEmpty(_dv.IP))
                                {
                                    _dv.IP = "";
                                }
                                List<string> hardOptions = new List<string>();
                                List<string> softOptions = new List<string>();
                                // Option rows follow their device in the sheet. The scan starts at
                                // the position given by the device's Counter and collects Hard
                                // Option and Soft Option rows until the next Device, panel or Rack
                                // row; running past the end makes ElementAt throw, which also ends
                                // the scan. Rows of other types, such as cables, are passed over.
                                int i = Convert.ToInt32(item.Counter);
                                while (true)
                                {
                                    try
                                    {
                                        var i_add = galririoItems.ElementAt(i);
                                        if (i_add.Type == "Device" || i_add.Type == "Patch Panel" || i_add.Type == "Termination Panel" || i_add.Type == "Rack")
                                        {
                                            break;
                                        }
                                        else if (i_add.Type == "Hard Option")
                                        {
                                            hardOptions.Add(i_add.Model);
                                        }
                                        else if (i_add.Type == "Soft Option")
                                        {
                                            softOptions.Add(i_add.Model);
                                        }
                                        i = i + 1;
                                    }
                                    catch (Exception)
                                    {
                                        break;
                                    }
                                }
                                for (int h = 0; h < hardOptions.Count; h++)
                                {
                                    var hard_item = hardOptions.ElementAt(h);
                                    // For each hard option, Options_Hard gives its inputs,
                                    // outputs, Mod and power joined by ?, read from the device's
                                    // manufacturer database for the matching model and option
                                    // name. Quotes in both names are doubled before they go into
                                    // the query.
                                    string info = SQLite.GetInfoSQLite(item.Manufacturer, "select INs || '?' || OUTs || '?' || Mod || '?' || Power " +
                                        " from Options_Hard WHERE upper(Model) = " +
                                        " '" + item.Model.ToUpper().Replace("'", "''") + "' AND upper(OptName) = '" + hard_item.ToUpper().Replace("'", "''") + 
                                        "' ORDER BY Manufacturer");
                                    string[] split = info.Split('?');
                                    string insert = split[0];
                                    // Inputs and outputs other than No are appended after a
                                    // backslash, so they become extra connector entries that
                                    // GetConnectors parses with the device's own.
                                    if (insert != "No")
                                    {
                                        _dv.INs += "\\" + insert;
                                    }
                                    string outsert = split[1];
                                    if (outsert != "No")
                                    {
                                        _dv.OUTs += "\\" + outsert;
                                    }
                                    // A comma decimal is turned into a dot before XmlConvert
                                    // parses it, so 12,5 adds 12.5 W to the device's power; the
                                    // sum later appears in the POWER attribute.
                                    double power = XmlConvert.ToDouble(split[3].Replace(",", "."));

                                    _dv.Power = _dv.Power + power;
                                }



                                if (_typeOfSignal.Count() == 0)
                                {
                                    // The block is placed 6 units below the sheet's point, at the
                                    // given X.
                                    CreateBlock(_dv.FullName, item.X, item.Y - 6, item.Filters, _dv, hardOptions, softOptions);
                                }
                                else
                                {
                                    CreateBlock(_dv.FullName, item.X, item.Y - 6, item.Filters, _dv, hardOptions, softOptions);
                                }
                            }
                            string cable_sysname = "";
                            int p = 0;
                            string counter = "";
                            // All Cable rows with the same system name become one polyline. The
                            // first row of a name starts it at its own point, then every other
                            // Cable row with that name, told apart by a different Counter, adds a
                            // vertex in sheet order; the name is then recorded so its later rows
                            // are skipped by continue. Three rows named C1 give one three-vertex
                            // polyline.
                            if (item.Type == "Cable")
                            {
                                if (sysnameCables.Contains(item.Sysname))
                                {
                                    continue;
                                }

                                Polyline pl = new Polyline();
                                // p is declared inside the loop and is 0 here, so this branch runs
                                // for every cable name seen for the first time.
                                if (p == 0)
                                {
                                    pl.AddVertexAt(p, new Point2d(item.X, item.Y), 0, 0, 0);
                                    cable_sysname = item.Sysname;
                                    counter = item.Counter;
                                    foreach (var item_1 in galririoItems)
                                    {
                                        if (item_1.Counter == counter)
                                        {
                                            continue;
                                        }
                                        else if (item_1.Type == "Cable")
                                        {
                                            if (item_1.Sysname == cable_sysname)
                                            {
                                                p++;
                                                pl.AddVertexAt(p, new Point2d(item_1.X, item_1.Y), 0, 0, 0);
                                            }
                                        }
                                    }
                                    sysnameCables.Add(item.Sysname);
                                    p = 0;

                                    btr.AppendEntity(pl);
                                    tr.AddNewlyCreatedDBObject(pl, true);
                                }

                            }

                            // Each label is an MText at the sheet point raised by 0.5 with height
                            // 1.8. The application name is added to the RegApp table once if
                            // missing, since extended data can only be attached under a registered
                            // name.
                            if(item.Type == "Cable Label")
                            {
                                RegAppTable acRegAppTbl;
                                acRegAppTbl =
                                tr.GetObject(db.RegAppTableId, OpenMode.ForRead) as
                                RegAppTable;

                                if (!acRegAppTbl.Has("BELDAVIOMarkCablesReport"))
                                {
                                    using (RegAppTableRecord acRegAppTblRec = new RegAppTableRecord())
                                    {
                                        acRegAppTblRec.Name = "BELDAVIOMarkCablesReport";

                                        acRegAppTbl.UpgradeOpen();
                                        acRegAppTbl.Add(acRegAppTblRec);
                                        tr.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                                    }
                                }
                                MText mt = new MText();
                                mt.Location = new Point3d(item.X, item.Y + 0.5, 0);
                                mt.TextHeight = 1.8;
                                mt.Contents = item.Sysname;

                                using (ResultBuffer rb = new ResultBuffer())
                                {
                                    // Extended data starts with code 1001 naming the application,
                                    // followed by three 1000 strings: the label's system name,
                                    // description and model.
                                    rb.Add(new TypedValue((int)1001, "BELDAVIOMarkCablesReport"));
                                    rb.Add(new TypedValue((int)1000, item.Sysname));
                                    rb.Add(new TypedValue((int)1000, item.Description));
                                    rb.Add(new TypedValue((int)1000, item.Model));

                                    mt.XData = rb;

                                }
                                btr.AppendEntity(mt);
                                tr.AddNewlyCreatedDBObject(mt, true);
                            }
                            // Panels are shifted 11 units left and 2 up before CreatePatch or
                            // CreateTerm; the new coordinates are written into the item itself.
                            if (item.Type == "Patch Panel")
                            {


                                item.X = item.X - 11;
                                item.Y = item.Y + 2;
                                Visio.Visio.CreatePatch(item, "A", "B");
                            }
                            if (item.Type == "Termination Panel")
                            {
                                item.X = item.X - 11;
                                item.Y = item.Y + 2;
                                Visio.Visio.CreateTerm(item, "A", "B");
                            }


                        }
                        catch (Exception) { }
                    }
                    tr.Commit();
                }
                }
                using (doc.LockDocument())
                {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                   OpenMode.ForRead) as BlockTableRecord;
                    // System names already given an elevation block, so each device or panel is
                    // drawn once even when it appears in several rows.
                    List<string> sysnames = new List<string>();

                    foreach (var item in galririoItems)
                    {
                        try
                        {
                            // Locations read row, Unit N, side: "Row 3, Unit 12, FRONT" gives row
                            // "Row 3", first unit 12 and side Front after lower-casing and
                            // title-casing. Items without such a location, cables and labels
                            // included, make the conversion throw and are skipped by the catch.
                            Regex regexLocation = new Regex(@"(.+)(, )(Unit )(\d+)(, )(.+)");
                            var matchLocation = regexLocation.Match(item.Location);
                            string row = matchLocation.Groups[1].Value;
                            double unitFirst = Convert.ToDouble(matchLocation.Groups[4].Value);
                            string side = matchLocation.Groups[6].Value;
                            List<string> variable = new List<string>();
                            side = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(side.ToLower());
                            variable.Add(side);

                            double widthFirst = 0;
                            double depthFirst = 0;
                            double heightFirst = 0;
                            
                            if(item.Type == "Device")
                            {
                                // A device is drawn once per system name; the name is recorded
                                // after drawing, further down.
                                if (sysnames.Contains(item.Sysname))
                                {
                                    continue;
                                }

                                // Fields are Width?Height?Depth. The first goes to widthFirst and
                                // the third to depthFirst; all three are divided by 10 when drawn.
                                string deviceDimensions = SQLite.GetInfoSQLite(item.Manufacturer, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) = " +
                                        " '" + item.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + item.Model.ToUpper().Replace("'", "''") + "'");
                                string[] splitDevice = deviceDimensions.Split('?');
                                // XmlConvert parses with a dot as the decimal separator, whatever
                                // the current culture.
                                widthFirst = XmlConvert.ToDouble(splitDevice[0]);
                                heightFirst = XmlConvert.ToDouble(splitDevice[1]);
                                depthFirst = XmlConvert.ToDouble(splitDevice[2]);

                                List<string> hardOptions = new List<string>();
                                List<string> softOptions = new List<string>();
                                // Options are gathered with the same scan as in the first pass and
                                // handed to the elevation block.
                                int i = Convert.ToInt32(item.Counter);

                                while (true)
                                {
                                    try
                                    {
                                        var i_add = galririoItems.ElementAt(i);
                                        if (i_add.Type == "Device" || i_add.Type == "Patch Panel" || i_add.Type == "Termination Panel" || i_add.Type == "Rack")
                                        {
                                            break;
                                        }
                                        else if (i_add.Type == "Hard Option")
                                        {
                                            hardOptions.Add(i_add.Model);
                                        }
                                        else if (i_add.Type == "Soft Option")
                                        {
                                            softOptions.Add(i_add.Model);
                                        }
                                        i = i + 1;
                                    }
                                    catch (Exception)
                                    {
                                        break;
                                    }
                                }
                                string power = SQLite.GetInfoSQLite(item.Manufacturer, "SELECT Power from Full_Table WHERE upper(Manufacturer) = " +
                                        " '" + item.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + item.Model.ToUpper().Replace("'", "''") + "'");

                                // The power from Full_Table is stored on the item with a W suffix,
                                // so 45 becomes "45 W".
                                item.Power = power + " W";


                                // Dimensions are divided by 10 before drawing, the same scale the
                                // racks use, so a device 483 wide becomes 48.3.
                                DrawRack.BlockItself blockItself = new DrawRack.BlockItself(heightFirst / 10, widthFirst / 10, depthFirst / 10, item, row, unitFirst, side, "Device", softOptions, hardOptions);
                            }
                            else if(item.Type == "Patch Panel" || item.Type == "Termination Panel")
                            {
                                // Panel system names may carry extra parts after |||; only the
                                // part before it counts for de-duplication and is written back to
                                // the item, so A|||B and A|||C give one panel named A.
                                if (sysnames.Contains(item.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(0)))
                                {
                                    continue;
                                }
                                // Panel sizes come from the model text, matched ignoring case:
                                // "Width 483, Depth 100, Height 44" gives 483, 100 and 44.
                                string pattern = @"(Width )(\d+)(, )(Depth )(\d+)(, )(Height )(\d+)";
                                RegexOptions options = RegexOptions.IgnoreCase;

                                Regex regexPatch = new Regex(pattern, options);
                                var matchPatch = regexPatch.Match(item.Model);

                                widthFirst = XmlConvert.ToDouble(matchPatch.Groups[2].Value);
                                depthFirst = XmlConvert.ToDouble(matchPatch.Groups[5].Value);
                                heightFirst = XmlConvert.ToDouble(matchPatch.Groups[8].Value);

                                item.Sysname = item.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(0);
                                List<string> hardOptions = new List<string>();
                                List<string> softOptions = new List<string>();

                                DrawRack.BlockItself blockItself = new DrawRack.BlockItself(heightFirst / 10, widthFirst / 10, depthFirst / 10, item, row, unitFirst, side, item.Type, softOptions, hardOptions);
                            }
                            // Recorded after drawing, so later rows with the same name are
                            // skipped; an exception earlier in the try leaves the name unrecorded.
                            sysnames.Add(item.Sysname);

                        }
                        catch (Exception exx)
                        {
                            string yyy = exx.Message;
                        }

                    }
                    tr.Commit();
                }
                }

                doc.Editor.UpdateScreen();
                MessageBox.Show("Schematic was imported");
            }
        }

        /// <summary>
        /// Row 0 took Sysname: row 1 gets Sysname disabled and defaults to Power, and row 2 gets
        /// Sysname and Power disabled and defaults to Location, leaving IP for the fourth position.
        /// OrderOfComments then stores sys, pow, loc, ip.
        /// </summary>
        private void RB_Comm0_Sysname_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = false;

            RB_Comm1_Power.IsEnabled = true;
            RB_Comm1_Location.IsEnabled = true;
            RB_Comm1_IP.IsEnabled = true;

            RB_Comm1_Power.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = false;

            RB_Comm2_Location.IsEnabled = true;
            RB_Comm2_IP.IsEnabled = true;

            RB_Comm2_Location.IsChecked = true;

            OrderOfComments();
            
        }

        /// <summary>
        /// Row 0 took Power: row 1 defaults to Sysname, and row 2, with Sysname and Power disabled,
        /// defaults to Location, giving pow, sys, loc, ip.
        /// </summary>
        private void RB_Comm0_Power_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = true;

            RB_Comm1_Power.IsEnabled = false;
            RB_Comm1_Location.IsEnabled = true;
            RB_Comm1_IP.IsEnabled = true;

            RB_Comm1_Sysname.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = false;

            RB_Comm2_Location.IsEnabled = true;
            RB_Comm2_IP.IsEnabled = true;

            RB_Comm2_Location.IsChecked = true;

            OrderOfComments();

        }
        /// <summary>
        /// Row 0 took Location: row 1 defaults to Sysname, and row 2, with Sysname and Location
        /// disabled, defaults to Power, giving loc, sys, pow, ip.
        /// </summary>
        private void RB_Comm0_Location_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = true;

            RB_Comm1_Power.IsEnabled = true;
            RB_Comm1_Location.IsEnabled = false;
            RB_Comm1_IP.IsEnabled = true;

            RB_Comm1_Sysname.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = true;
            RB_Comm2_Location.IsEnabled = false;
            RB_Comm2_IP.IsEnabled = true;

            RB_Comm2_Power.IsChecked = true;

            OrderOfComments();

        }
        /// <summary>
        /// Row 0 took IP: row 1 defaults to Sysname, and row 2, with Sysname and IP disabled,
        /// defaults to Power, giving ip, sys, pow, loc.
        /// </summary>
        private void RB_Comm0_IP_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = true;

            RB_Comm1_Power.IsEnabled = true;
            RB_Comm1_Location.IsEnabled = true;
            RB_Comm1_IP.IsEnabled = false;

            RB_Comm1_Sysname.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = true;
            RB_Comm2_Location.IsEnabled = true;
            RB_Comm2_IP.IsEnabled = false;

            RB_Comm2_Power.IsChecked = true;


            OrderOfComments();

        }
        /// <summary>
        /// Ticked means hidden: the box is dimmed and position 0 of GalririoBlockHidden becomes
        /// "0"; unticked restores full opacity and "1". Settings are saved at once, so the
        /// constructor restores the same state next time.
        /// </summary>
        private void ChB_Comm0_Hidden_click(object sender, RoutedEventArgs e)
        {
            var string_from_config = Properties.Settings.Default.GalririoBlockHidden[0];

            if (ChB_Comm0_Hidden.IsChecked == true)
            {
                TB_COMM0.Opacity = _opacity;
                Properties.Settings.Default.GalririoBlockHidden[0] = "0";
                
            }
            else
            {
                TB_COMM0.Opacity = 1;
                Properties.Settings.Default.GalririoBlockHidden[0] = "1";
            }
            Properties.Settings.Default.Save();

            var string_from_config_new = Properties.Settings.Default.GalririoBlockHidden[0];
        }

        /// <summary>
        /// Row 1 took Sysname, so row 2 offers the two fields rows 0 and 1 left and defaults to one
        /// of them: with Power in row 0 it can pick Location or IP and starts on Location. Row 0
        /// cannot be Sysname here, since that disables this button.
        /// </summary>
        private void RB_Comm1_Sysname_click(object sender, RoutedEventArgs e)
        {
            if(RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm2_Location.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = true;

                OrderOfComments();
            }

            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;

                OrderOfComments();
            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;

                OrderOfComments();
            }
        }
        /// <summary>
        /// Row 1 took Power: with Sysname in row 0, row 2 offers Location or IP and starts on
        /// Location; with Location or IP in row 0, it starts on Sysname and offers the other
        /// remaining field.
        /// </summary>
        private void RB_Comm1_Power_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm2_Location.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = true;

                OrderOfComments();
            }

            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;

                OrderOfComments();

            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;

                OrderOfComments();

            }
        }
        /// <summary>
        /// Row 1 took Location: with Sysname in row 0, row 2 offers Power or IP and starts on
        /// Power; with Power or IP in row 0, it starts on Sysname and offers the other remaining
        /// field.
        /// </summary>
        private void RB_Comm1_Location_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;

                OrderOfComments();
            }

            if (RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;

                OrderOfComments();

            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = false;

                OrderOfComments();
            }

        }
        /// <summary>
        /// Row 1 took IP: with Sysname in row 0, row 2 offers Power or Location and starts on
        /// Power; with Power or Location in row 0, it starts on Sysname and offers the other
        /// remaining field.
        /// </summary>
        private void RB_Comm1_IP_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;

                OrderOfComments();

            }
            if (RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;

                OrderOfComments();

            }
            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = false;

                OrderOfComments();

            }
        }
        /// <summary>
        /// Same as the row 0 box for position 1: ticked dims the box and stores "0", unticked
        /// stores "1", and settings are saved at once.
        /// </summary>
        private void ChB_Comm1_Hidden_click(object sender, RoutedEventArgs e)
        {
            if (ChB_Comm1_Hidden.IsChecked == true)
            {
                TB_COMM1.Opacity = _opacity;
                Properties.Settings.Default.GalririoBlockHidden[1] = "0";

            }
            else
            {
                TB_COMM1.Opacity = 1;
                Properties.Settings.Default.GalririoBlockHidden[1] = "1";
            }
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Row 2 only re-derives the order; which of its options are enabled was set by the row 0
        /// and row 1 handlers.
        /// </summary>
        private void RB_Comm2_Sysname_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }
        private void RB_Comm2_Power_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }
        private void RB_Comm2_Location_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }
        private void RB_Comm2_IP_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }
        /// <summary>
        /// Same hidden handling for position 2 of GalririoBlockHidden.
        /// </summary>
        private void ChB_Comm2_Hidden_click(object sender, RoutedEventArgs e)
        {
            
            if (ChB_Comm2_Hidden.IsChecked == true)
            {
                TB_COMM2.Opacity = _opacity;
                Properties.Settings.Default.GalririoBlockHidden[2] = "0";

            }
            else
            {
                TB_COMM2.Opacity = 1;
                Properties.Settings.Default.GalririoBlockHidden[2] = "1";
            }
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Same hidden handling for position 3; the fourth box has no radio buttons, but its
        /// visibility is stored the same way.
        /// </summary>
        private void ChB_Comm3_Hidden_click(object sender, RoutedEventArgs e)
        {
            if (ChB_Comm3_Hidden.IsChecked == true)
            {
                TB_COMM3.Opacity = _opacity;
                Properties.Settings.Default.GalririoBlockHidden[3] = "0";

            }
            else
            {
                TB_COMM3.Opacity = 1;
                Properties.Settings.Default.GalririoBlockHidden[3] = "1";
            }
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Finds which of the 24 combinations of rows 0, 1 and 2 is ticked, sets the four captions
        /// and saves the four codes; in every combination the fourth position takes the field the
        /// first three left over. For Location, IP, Power the captions become LOCATION, IP-address,
        /// POWER and SYSNAME and the settings loc, ip, pow, sys. If no combination matches, for
        /// example when row 2 has nothing ticked, nothing is changed or saved.
        /// </summary>
        private void OrderOfComments()
        {
            if(RB_Comm0_Sysname.IsChecked == true 
                && RB_Comm1_Power.IsChecked == true
                && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _ip;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "ip";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Sysname.IsChecked == true
                && RB_Comm1_Power.IsChecked == true
                && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _loc;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "loc";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Sysname.IsChecked == true
                && RB_Comm1_Location.IsChecked == true
                && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _ip;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "ip";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Sysname.IsChecked == true
                && RB_Comm1_Location.IsChecked == true
                && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _pow;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "pow";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Sysname.IsChecked == true
                && RB_Comm1_IP.IsChecked == true
                && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _loc;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "loc";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Sysname.IsChecked == true
                && RB_Comm1_IP.IsChecked == true
                && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _pow;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "pow";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Power.IsChecked == true
                && RB_Comm1_Sysname.IsChecked == true
                && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _ip;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "ip";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Power.IsChecked == true
                && RB_Comm1_Sysname.IsChecked == true
                && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _loc;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "loc";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Power.IsChecked == true
                && RB_Comm1_Location.IsChecked == true
                && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _ip;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "ip";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Power.IsChecked == true
                && RB_Comm1_Location.IsChecked == true
                && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _sys;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "sys";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Power.IsChecked == true
                && RB_Comm1_IP.IsChecked == true
                && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _loc;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "loc";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Power.IsChecked == true
                && RB_Comm1_IP.IsChecked == true
                && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _sys;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "sys";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Location.IsChecked == true
                && RB_Comm1_Sysname.IsChecked == true
                && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _ip;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "ip";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Location.IsChecked == true
                && RB_Comm1_Sysname.IsChecked == true
                && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _pow;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "pow";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Location.IsChecked == true
                && RB_Comm1_Power.IsChecked == true
                && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _ip;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "ip";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Location.IsChecked == true
                && RB_Comm1_Power.IsChecked == true
                && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _sys;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "sys";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Location.IsChecked == true
                && RB_Comm1_IP.IsChecked == true
                && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _pow;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "pow";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_Location.IsChecked == true
                && RB_Comm1_IP.IsChecked == true
                && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _sys;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "sys";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_IP.IsChecked == true
                && RB_Comm1_Sysname.IsChecked == true
                && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _loc;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "loc";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_IP.IsChecked == true
                && RB_Comm1_Sysname.IsChecked == true
                && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _pow;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "pow";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_IP.IsChecked == true
                && RB_Comm1_Power.IsChecked == true
                && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _loc;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "loc";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_IP.IsChecked == true
                && RB_Comm1_Power.IsChecked == true
                && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _sys;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "sys";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_IP.IsChecked == true
                && RB_Comm1_Location.IsChecked == true
                && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _pow;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "sys";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "pow";

                Properties.Settings.Default.Save();
            }
            if (RB_Comm0_IP.IsChecked == true
                && RB_Comm1_Location.IsChecked == true
                && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _sys;

                Properties.Settings.Default.GalririoBlockConfiguration[0] = "ip";
                Properties.Settings.Default.GalririoBlockConfiguration[1] = "loc";
                Properties.Settings.Default.GalririoBlockConfiguration[2] = "pow";
                Properties.Settings.Default.GalririoBlockConfiguration[3] = "sys";

                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The comment-moving button reuses Move_Click with the same arguments.
        /// </summary>
        private void BTN_Move_Comments_Click(object sender, RoutedEventArgs e)
        {
            Move_Click(sender, e);
        }

    }
}
