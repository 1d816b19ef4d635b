/*
 * A WPF window that collects settings for patch and termination panels and passes them to the
 * CreatePatch, CreateTerm or CreateSinglePole constructors for the active ZwCAD drawing. Each
 * create handler first checks its required boxes and hides the window. It can then scan
 * model-space block attributes for a clashing name through FindExistedNames, read the form through
 * the get… helpers, construct the worker object and show the window again. Connector names live in
 * the saved settings collection Connectors_collection, which the add, remove, import and export
 * handlers edit, save and rebind to AllConn_Listbox. SelectedConn_Listbox holds the user's ordered
 * picks, which are copied into SelectedConn_List at create time and cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using System.IO;
using ZwSoft.ZwCAD.Geometry;

namespace CreatePanel
{
    /// <summary>
    /// Логика взаимодействия для Create_Panel.xaml
    /// </summary>
    public partial class Create_Panel : Window
    {
        /// <summary>
        /// Filled from the saved connector collection by setConnectorList.
        /// </summary>
        List<string> ConnectorList = new List<string>();
        /// <summary>
        /// Shared buffer for the picked connectors; getListOfSelectedConns appends to it rather
        /// than replacing it, so the term handlers clear it after each create to keep earlier picks
        /// out of the next one.
        /// </summary>
        List<string> SelectedConn_List = new List<string>();
        /// <summary>
        /// Starts at 1, rises with each Add click, falls with each Remove, and Clear resets it to
        /// 1.
        /// </summary>
        int i = 1;
        public Create_Panel()
        {
            InitializeComponent();
            // The units box starts at "1" so the later Convert.ToInt32 on it has a number even if
            // the user never touches it.
            NumberOfUnits_TextBox.tbValue.Text = "1";

            // Binds a fresh List copy rather than the settings collection itself, so later edits
            // to the settings show only after an explicit rebind, which the add, remove and import
            // handlers do.
            AllConn_Listbox.ItemsSource = (CreatePanel.Properties.Settings.Default.Connectors_collection).Cast<string>().ToList();

        }
        private void Flip_Panel_button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the Flip_Panel constructor runs and is shown again once
            // it returns.
            Hide();
            Flip_Panel flipPanel = new Flip_Panel();
            Show();

        }



        private void CreatePatch_BTN_Click(object sender, RoutedEventArgs e)
        {
            // An empty start number or quantity can't be converted, so the window stays up to fill them in.
            if (StartNumber_TextBox.Text == "" || Quantity_TextBox.Text == "")
            {
                MessageBox.Show("Please, fill in the start number and the quantity.", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Hidden before the name check and creation so the drawing is not covered while they
            // run.
            Hide();

            bool RNs1 = false;
            string _SysName = PatchName_TextBox.Text;
            if (CheckPatchSysname.IsChecked == true)
            {
                // The drawing is scanned only when the check box is ticked; otherwise a name that
                // already exists is used as it is.
                FindExistedNames(_SysName, out RNs1);
                if (RNs1)
                {
                    MessageBox.Show(_SysName + " already exists. Please, choose another Sysname", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Showing again without clearing any field lets the user change just the name
                    // and retry.
                    Show();
                    return;
                }
            }

            string _sysname = PatchName_TextBox.Text.ToString();
            // Convert.ToInt32 throws on a too-large value. Input filtering allows digits only, and
            // an empty box is refused above.
            int _startnumber = Convert.ToInt32(StartNumber_TextBox.Text);
            string _connectortype = ConnectorType_TextBox.Text;
            // Yields 0 when neither rack radio button is checked.
            double _rackWidth = getRackWidth();
            int _quantity = Convert.ToInt32(Quantity_TextBox.Text);
            string _direction = getDirection();
            string A = Patch_TB_A.Text;
            string B = Patch_TB_B.Text;
            int _numberOfUnits = Convert.ToInt32(NumberOfUnits_TextBox.tbValue.Text);
            string _depth_of_panel = getDepthOfPanel();

            // Constructing CreatePatch is the whole creation step; the object is not kept
            // afterwards.
            CreatePatch createPatch = new CreatePatch(_sysname, _startnumber, _connectortype, _quantity, _rackWidth, _direction, _numberOfUnits, _depth_of_panel, A, B);
            Show();
        }
        public double getRackWidth()
        {
            // Starts at 0, so the result is 0 when neither radio button is checked. The half-rack
            // test runs second, so if both were checked 254 would win.
            double _rack_width = 0;

            if (FullRack_Radio.IsChecked == true)
            {
                _rack_width = 483;
            }
            if (HalfRack_Radio.IsChecked == true)
                _rack_width = 254;

            return _rack_width;
        }
        public string getDirection()
        {
            // Returns "F" on every call; no control is read here.
            string _direction_patch = "F";
            return _direction_patch;
        }
        public string getDepthOfPanel()
        {
            // The result is a string so the non-mm branch can carry a trailing inch mark. For
            // example, "600" in mm mode gives "600", and "24" otherwise gives "24\"". An empty box
            // gives "80" in both modes, with no mark added.
            if (mm_RBTN.IsChecked == true)
            {
                if (DepthOfRack_TextBox.Text.Equals(""))
                {
                    return "80";
                }
                else return DepthOfRack_TextBox.Text;
            }
            else
            {
                if (DepthOfRack_TextBox.Text.Equals(""))
                {
                    return "80";
                }
                else return DepthOfRack_TextBox.Text + "\"";
            }
        }


        private void Create_BTN_Click(object sender, RoutedEventArgs e)
        {
            // Only the start number is required here; name, units and depth fall back on their box
            // contents or the "80" default.
            if (StartNumber_Term_TextBox.Text == "")
            {
                MessageBox.Show("Please, fill in the start number.", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Hide();

            bool RNs1 = false;
            string _SysName = NameOfPanel_TextBox.Text;
            if (Check_Sysname_Term.IsChecked == true)
            {
                FindExistedNames(_SysName, out RNs1);
                if (RNs1)
                {
                    MessageBox.Show(_SysName + " already exists. Please, choose another Sysname", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // ShowDialog returns only when this window is closed or hidden again, so the
                    // return below waits until then; the patch handler uses Show instead.
                    ShowDialog();
                    return;
                }
            }

            string _sysname = NameOfPanel_TextBox.Text.ToString();
            int _startnumber = Convert.ToInt32(StartNumber_Term_TextBox.Text);
            double _rackWidth = getRackWidthTerm();
            string _directionType = getDirectionTerm();
            string A = TB_A.Text;
            string B = TB_B.Text;
            int _numberOfUnits = Convert.ToInt32(Units_Term.tbValue.Text);
            string _depth_of_panel = getDepthOfTerm();
            // Captures SelectedConn_Listbox in its current top-to-bottom order.
            List<string> _listOfConnectors = getListOfSelectedConns();


            CreateTerm createTerm = new CreateTerm(_sysname, _startnumber, _rackWidth, _directionType, _numberOfUnits, _depth_of_panel, _listOfConnectors, A, B);
            // Cleared after construction; the cleared object is the same list instance that was
            // passed to CreateTerm.
            SelectedConn_List.Clear();
            Show();
        }
        /// <summary>
        /// Same rule as getRackWidth (483, 254, or 0 when neither is checked), but it reads the
        /// termination tab's radio buttons.
        /// </summary>
        public double getRackWidthTerm()
        {
            double _rack_width = 0;

            if (FullRack_Radio_Term.IsChecked == true)
            {
                _rack_width = 483;
            }
            if (HalfRack_Radio_Term.IsChecked == true)
                _rack_width = 254;

            return _rack_width;
        }
        public string getDirectionTerm()
        {
            string _direction_patch = "F";
            return _direction_patch;
        }

        /// <summary>
        /// Same rules as getDepthOfPanel, but it reads the termination tab's depth box and unit
        /// radio button.
        /// </summary>
        public string getDepthOfTerm()
        {
            if (mm_RBTN_Term.IsChecked == true)
            {
                if (DepthOfTerm.Text.Equals(""))
                {
                    return "80";
                }
                else return DepthOfTerm.Text;
            }
            else
            {
                if (DepthOfTerm.Text.Equals(""))
                {
                    return "80";
                }
                else return DepthOfTerm.Text + "\"";
            }
        }



        public List<string> getListOfSelectedConns()
        {
            // Each item is cast to string in display order and appended to the shared field, and
            // that same list instance is returned rather than a copy.
            foreach (string selItem in SelectedConn_Listbox.Items)
            {
                SelectedConn_List.Add(selItem);
            }

            return SelectedConn_List;
        }
        private void setConnectorList()
        {
            // Appends to ConnectorList without clearing it first, so each call adds the whole
            // saved collection again.
            foreach (string s in Properties.Settings.Default.Connectors_collection)
            {
                ConnectorList.Add(s);
            }
        }
        private void Add_btn_Click(object sender, RoutedEventArgs e)
        {
            // Appends at the bottom; the same name can be picked more than once.
            SelectedConn_Listbox.Items.Add(AllConn_Listbox.SelectedItem);
            i++;

        }




        /// <summary>
        /// Reports through RNs1 whether any block reference in model space carries a TERMNAME,
        /// PATCHNAME or SYSNAME attribute whose text equals _Sysname exactly. The comparison is
        /// ordinal and case-sensitive. With no active document the method returns false without
        /// scanning.
        /// </summary>
        public void FindExistedNames(string _Sysname, out bool RNs1)
        {

            RNs1 = false;
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The document is locked because this runs from a window event rather than a command.
            using (doc.LockDocument())
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable;
                    blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr;
                    btr = (tr.GetObject(
                        blockTable[BlockTableRecord.ModelSpace],
                        OpenMode.ForRead) as BlockTableRecord);
                    // Stops at the first match: the inner break leaves the attribute loop, and the
                    // check after it ends the entity scan.
                    foreach (ObjectId objectId in btr)
                    {

                        Entity entity = null;
                        entity = tr.GetObject(objectId, OpenMode.ForRead) as Entity;
                        if (entity is BlockReference)
                        {
                            BlockReference br = (BlockReference)tr.GetObject(objectId, OpenMode.ForRead);
                            AttributeCollection attCol = br.AttributeCollection;
                            foreach (ObjectId arId in attCol)
                            {
                                DBObject obj = tr.GetObject(arId, OpenMode.ForRead);
                                AttributeReference ar = obj as AttributeReference;
                                // && binds tighter than ||, so each tag is paired with its own
                                // text comparison; a matching text under any other tag does not
                                // count.
                                if (ar.Tag.Equals("TERMNAME") && ar.TextString.Equals(_Sysname) ||
                                    ar.Tag.Equals("PATCHNAME") && ar.TextString.Equals(_Sysname) ||
                                    ar.Tag.Equals("SYSNAME") && ar.TextString.Equals(_Sysname)
                                    )
                                {
                                    RNs1 = true;
                                    break;
                                }
                            }
                            if (RNs1) break;

                        }
                    }
                    // Everything was opened for read, so committing changes nothing in the
                    // drawing.
                    tr.Commit();
                }
        }

        private void selectedIndexChanged()
        {
            int selectedIndex = SelectedConn_Listbox.SelectedIndex;
            // For example, with 3 items, index 0 disables Up and index 2 disables Down. With no
            // selection (-1), Up is off and Down is on whenever the list is not empty.
            Up_BTN.IsEnabled = selectedIndex > 0;
            Down_BTN.IsEnabled = selectedIndex < SelectedConn_Listbox.Items.Count - 1;
        }

        private void SelectedConn_Listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedIndexChanged();
        }

        private void OnKeyDownHandler(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Int32.TryParse on each typed chunk lets single digits through and blocks anything else,
        /// including "-" and "+".
        /// </summary>
        private void StartNumber_Term_TextBox_TI(object sender, TextCompositionEventArgs e)
        {
            int _intValue;
            if (!Int32.TryParse(e.Text, out _intValue))
            {
                e.Handled = true;
            }
        }


        private void StartNumber_Term_TextBox_KD(object sender, KeyEventArgs e)
        {
            // Space does not reach PreviewTextInput in a WPF TextBox, so it has to be blocked here
            // on key down.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Depth_TextBox_TI(object sender, TextCompositionEventArgs e)
        {
            int _intValue;
            // Digits and "." pass; a second "." is not refused.
            if (!Int32.TryParse(e.Text, out _intValue) && e.Text != ".")
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Allows letters (char.IsLetter also accepts non-Latin letters), digits, ".", "-", "_" and
        /// control characters; spaces and other punctuation are blocked.
        /// </summary>
        private void NameOfPanel_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // additional characters that can be entered.
            if (!(char.IsControl(e.Text, 0) || e.Text == "." || e.Text == "-" || e.Text == "_" || char.IsLetter(e.Text, 0) || char.IsDigit(e.Text, 0)))
            {
                // Not control character: so mark the event handled.
                e.Handled = true;
            }
        }

        private void Quantity_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Control characters pass so that editing keys still work.
            if (!(char.IsControl(e.Text, 0) || char.IsDigit(e.Text, 0)))
            {
                // Not control character: so mark the event handled.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Allows digits and "." only, matching what getDepthOfPanel may receive before it appends
        /// an inch mark.
        /// </summary>
        private void DepthOfRack_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // additional characters that can be entered.

            if (!(char.IsControl(e.Text, 0) || char.IsDigit(e.Text, 0) || e.Text == "."))
            {
                e.Handled = true;
            }
        }

        private void HUH_Panel_button_Click(object sender, RoutedEventArgs e)
        {
            // Same hide, construct and show pattern as the other tool buttons.
            Hide();
            HideUnhide_Panel hideUnhide_Panel = new HideUnhide_Panel();
            Show();
        }

        private void MoveSysname_Panel_button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            MoveSysname moveSysname = new MoveSysname();
            Show();
        }

        private void ConnectorSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var items = AllConn_Listbox.ItemsSource;

            // An empty search restores the full saved list.
            if (ConnectorSearch.Text == "")
            {
                AllConn_Listbox.ItemsSource = (CreatePanel.Properties.Settings.Default.Connectors_collection).Cast<string>().ToList();
            }
            else
            {
                List<string> tmp1 = (CreatePanel.Properties.Settings.Default.Connectors_collection).Cast<string>().ToList();
                // Filters the saved collection, not the list currently shown, with a
                // case-insensitive substring test; for example, "ab" matches "xABy".
                AllConn_Listbox.ItemsSource = tmp1.Where(x => x.ToUpper().Contains(ConnectorSearch.Text.ToUpper()));

            }

        }

        private void addCustom_BTN_Click2(object sender, MouseButtonEventArgs e)
        {
            // Appends the box text even when it is empty or already present, and saves the
            // settings at once.
            Properties.Settings.Default.Connectors_collection.Add(customConnector_Textbox.Text);
            Properties.Settings.Default.Save();
            // Rebinding shows the full list again, so any search filter in effect is no longer
            // applied.
            AllConn_Listbox.ItemsSource = (CreatePanel.Properties.Settings.Default.Connectors_collection).Cast<string>().ToArray();

        }

        private void RemoveCustom_BTN_Click2(object sender, MouseButtonEventArgs e)
        {
            // Nothing selected in AllConn_Listbox removes nothing. StringCollection.Remove drops
            // only the first matching entry.
            if (AllConn_Listbox.SelectedItem == null) return;
            Properties.Settings.Default.Connectors_collection.Remove(AllConn_Listbox.SelectedItem.ToString());
            Properties.Settings.Default.Save();
            // As with adding, the full list is rebound without reapplying the search text.
            AllConn_Listbox.ItemsSource = (CreatePanel.Properties.Settings.Default.Connectors_collection).Cast<string>().ToArray();

        }

        private void Up_BTN_Click2(object sender, MouseButtonEventArgs e)
        {
            // get the index of the temp and copy objects and delete
            int selIndex = SelectedConn_Listbox.SelectedIndex;
            // The first test alone limits this to selIndex of 1 or more; with a valid selection
            // the second test always holds.
            if (selIndex - 1 >= 0 && selIndex - 1 < SelectedConn_Listbox.Items.Count)
            {
                // For example, index 2 is removed and reinserted at 1. Selection is then set to 1,
                // since removing the item clears it, and the buttons are recomputed.
                string selectedItem = (string)SelectedConn_Listbox.Items[selIndex];
                SelectedConn_Listbox.Items.RemoveAt(selIndex);
                SelectedConn_Listbox.Items.Insert(selIndex - 1, selectedItem);
                SelectedConn_Listbox.SelectedIndex = selIndex - 1;
                selectedIndexChanged();
            }
        }

        private void Remove_btn_Click2(object sender, MouseButtonEventArgs e)
        {
            // Nothing selected in SelectedConn_Listbox removes nothing.
            if (SelectedConn_Listbox.SelectedIndex < 0) return;
            SelectedConn_Listbox.Items.RemoveAt(SelectedConn_Listbox.SelectedIndex);
            i--;
            // Down is forced off regardless of what the selection handler set during the removal.
            Down_BTN.IsEnabled = false;
        }

        private void Down_BTN_Click2(object sender, MouseButtonEventArgs e)
        {
            int selIndex = SelectedConn_Listbox.SelectedIndex;
            // For example, with 3 items, index 1 moves to 2, while index 2 is refused because 3 is
            // not less than 3.
            if (selIndex >= 0 && selIndex + 1 < SelectedConn_Listbox.Items.Count)
            {
                string selectedItem = (string)SelectedConn_Listbox.Items[selIndex];
                SelectedConn_Listbox.Items.RemoveAt(selIndex);
                SelectedConn_Listbox.Items.Insert(selIndex + 1, selectedItem);
                SelectedConn_Listbox.SelectedIndex = selIndex + 1;
                selectedIndexChanged();
            }
        }

        private void Clear_Btn_Term_Click2(object sender, MouseButtonEventArgs e)
        {
            // Empties only the list box; SelectedConn_List is emptied by the create handlers.
            SelectedConn_Listbox.Items.Clear();
            i = 1;
        }

        private void ExportTxtBTN_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.FileName = "Termination_Panel_Connectors";
            sfd.DefaultExt = ".txt";
            sfd.Filter = "Text documents (.txt)|*.txt";

            Nullable<bool> result = sfd.ShowDialog();

            if (result == true)
            {
                string path = sfd.FileName;
                List<string> connectors = new List<string>();

                // Exports the whole saved collection, one name per line, not the filtered view or
                // the picked list.
                foreach (string connector in Properties.Settings.Default.Connectors_collection)
                {
                    connectors.Add(connector);
                }
                // Overwrites the chosen file; SaveFileDialog asks for confirmation before choosing
                // an existing file.
                File.WriteAllLines(path, connectors.ToArray());
                MessageBox.Show("Export completed.");
            }
        }

        private void ImportTxtBTN_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.FileName = "Document";
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text documents (.txt)|*.txt";

            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string path = dlg.FileName;

                List<string> connectors = new List<string>();

                // The saved list is replaced, not merged. The file is read before the list is
                // emptied and saved, so a read failure leaves the saved list as it was.
                string[] conn = File.ReadAllLines(path);
                // The emptied collection is saved before the new lines are added and saved again
                // after. Blank lines in the file become empty entries.
                Properties.Settings.Default.Connectors_collection = new System.Collections.Specialized.StringCollection();
                Properties.Settings.Default.Save();

                foreach (string c in conn.ToList())
                {
                    Properties.Settings.Default.Connectors_collection.Add(c);
                }

                Properties.Settings.Default.Save();
                // Rebinding shows the imported list, but any text left in the search box is not
                // reapplied.
                AllConn_Listbox.ItemsSource = (CreatePanel.Properties.Settings.Default.Connectors_collection).Cast<string>().ToList();
                MessageBox.Show("Import completed.");
            }
        }

        /// <summary>
        /// Follows the same steps and reads the same termination-tab controls and picked connectors
        /// as Create_BTN_Click, but builds CreateSinglePole instead.
        /// </summary>
        private void CreateSinglePoleBTN_Click(object sender, RoutedEventArgs e)
        {
            if (StartNumber_Term_TextBox.Text == "")
            {
                MessageBox.Show("Please, fill in the start number.", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Hide();

            bool RNs1 = false;
            string _SysName = NameOfPanel_TextBox.Text;
            if (Check_Sysname_Term.IsChecked == true)
            {
                FindExistedNames(_SysName, out RNs1);
                if (RNs1)
                {
                    MessageBox.Show(_SysName + " already exists. Please, choose another Sysname", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    ShowDialog();
                    return;
                }
            }

            string _sysname = NameOfPanel_TextBox.Text.ToString();
            int _startnumber = Convert.ToInt32(StartNumber_Term_TextBox.Text);
            double _rackWidth = getRackWidthTerm();
            string _directionType = getDirectionTerm();
            string A = TB_A.Text;
            string B = TB_B.Text;
            int _numberOfUnits = Convert.ToInt32(Units_Term.tbValue.Text);
            string _depth_of_panel = getDepthOfTerm();
            List<string> _listOfSelectedConnectors = getListOfSelectedConns();


            CreateSinglePole singlePole = new CreateSinglePole(_sysname, _startnumber, _rackWidth, _directionType, _numberOfUnits, _depth_of_panel, _listOfSelectedConnectors, A, B);
            // Cleared for the same reason as in Create_BTN_Click, so the next create starts from
            // an empty buffer.
            SelectedConn_List.Clear();
            Show();
        }

        private void ChangeTextPropertiesBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            TextProperties textProperties = new TextProperties();
            // Uses ShowDialog rather than Show, so this handler does not return until the window
            // is closed or hidden.
            ShowDialog();

        }
    }
}
