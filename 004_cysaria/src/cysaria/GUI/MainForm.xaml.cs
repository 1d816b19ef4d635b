/*
 * A window for choosing an image from a folder tree, previewing it, setting its width and height
 * and a name, and then passing it to InsertImage.AttachRasterImage. The image folder, the database
 * folder, the last sizes and the quick-form flag are all kept in Properties.Settings, and each
 * handler reads and writes them there. GetInitialForTreeView has to run first: it fills the
 * manufacturer list from the database folder and builds the tree. Selecting a tree node loads the
 * preview and enables the aspect-ratio checkboxes. The manufacturer choice loads models from that
 * manufacturer's SQLite file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using DotNetKit.Windows.Controls;
using System.Data.SQLite;

namespace cysaria.GUI
{
    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : Window
    {


        /// <summary>
        /// Model names for the selected manufacturer. GetModelsFromDatabase replaces this list, so
        /// ModelCombobox must be re-bound after each load.
        /// </summary>
        List<string> _models = new List<string>();
        /// <summary>
        /// File names, with extensions, found in the database folder. The combo shows them without
        /// the extension, and the selected name is turned back into a file path in
        /// GetModelsFromDatabase.
        /// </summary>
        List<string> _manufacturers = new List<string>();
        /// <summary>
        /// Sorted names of the files directly in the image folder, refreshed each time a folder is
        /// loaded.
        /// </summary>
        List<string> _files = new List<string>();

        ObservableCollection<string> _treeViewSource = new ObservableCollection<string>();

        public MainForm()
        {
            InitializeComponent();
            // Runs before the saved sizes are restored. If the saved image folder is empty or
            // missing, it hides the window and asks for a folder.
            GetInitialForTreeView(initial: true);
            WidthTextBox.Text = Properties.Settings.Default.ImageWidth;
            HeightTextBox.Text = Properties.Settings.Default.ImageHeight;
            QuickFormCheckBox.IsChecked = Properties.Settings.Default.IsSimple;
            // Applies the saved quick-form flag to the labels and combo boxes, and saves the flag
            // again as a side effect.
            CheckFormStatus();
        }
        /// <summary>
        /// The align checkboxes are enabled only while a preview exists, because their handlers
        /// divide by the preview's width or height.
        /// </summary>
        private void SetInitialData()
        {
            if (PreviewImage.Source != null)
            {
                AlignWidthCheckBox.IsEnabled = true;
                AlignHeightCheckBox.IsEnabled = true;
            }
            else
            {
                AlignWidthCheckBox.IsEnabled = false;
                AlignHeightCheckBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// With initial true, the dialog appears only when the saved folder is unusable. The
        /// change-folder button passes false, which always asks. The window stays hidden while the
        /// dialog is open.
        /// </summary>
        private void GetInitialForTreeView(bool initial)
        {
            Hide();
            if (String.IsNullOrEmpty(Properties.Settings.Default.PathToImageFolder) || Directory.Exists(Properties.Settings.Default.PathToImageFolder) == false || initial == false)
            {
                var dialog = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
                dialog.Title = "Select folder...";
                dialog.RootFolder = @"C:\";
                // Multiselect is on, but only SelectedFolder is read and saved.
                dialog.Multiselect = true;


                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = (dialog.SelectedFolder);               
                    Properties.Settings.Default.PathToImageFolder = path;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    // On cancel nothing is reloaded: the current tree and lists stay as they were,
                    // and on a first start with no saved folder the tree stays empty.
                    Show();
                    return;
                }
            }
            Show();

            _files = GetFilesFromFolder(Properties.Settings.Default.PathToImageFolder);
            // The database folder setting is never asked for on this form, so it must already hold
            // an existing folder. Directory.GetFiles throws on an empty or missing path, and
            // nothing here catches it.
            _manufacturers = GetFilesFromFolder(Properties.Settings.Default.PathToDatabaseFolder);

            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            ListDirectory(DevicesTreeView, Properties.Settings.Default.PathToImageFolder);

            SetInitialData();




        }
        private void ListDirectory(TreeView treeView, string path)
        {
            treeView.Items.Clear();
            bool isWeb = Uri.IsWellFormedUriString(path, UriKind.Absolute);
            var rootDirectoryInfo = new DirectoryInfo(path);
            // Depth 5 traced: the root call drops to 4 and lists its contents, and its children
            // drop to 3, 2 and 1. The next level drops to 0, so folders four levels below the root
            // show as headers with no children or files.
            treeView.Items.Add(CreateDirectoryNode(rootDirectoryInfo, depth: 5));
        }

        /// <summary>
        /// Each node's header is only the folder or file name. GetFullPath later rebuilds the
        /// relative path from these headers.
        /// </summary>
        private static TreeViewItem CreateDirectoryNode(DirectoryInfo directoryInfo, int depth)
        {
             depth--;
            try
            {
                var directoryNode = new TreeViewItem { Header = directoryInfo.Name };
                if (depth > 0)
                {
                    foreach (var directory in directoryInfo.GetDirectories())
                    {
                        var childDirectoryNode = CreateDirectoryNode(directory, depth);
                        if(childDirectoryNode != null)
                            directoryNode.Items.Add(childDirectoryNode);
                    }

                    foreach (var file in directoryInfo.GetFiles())
                    {
                        // Names starting with a dot are skipped, which leaves out hidden and
                        // system files such as ".DS_Store".
                        if (file.Name.StartsWith("."))
                            continue;
                        // The suffix test is case-sensitive and has no leading dot. So "a.JPG" is
                        // left out, while any name ending in "png" is kept.
                        if (file.Name.EndsWith("jpg") == false && file.Name.EndsWith("jpeg") == false && file.Name.EndsWith("png") == false && file.Name.EndsWith("bmp")==false && file.Name.EndsWith("tiff") == false && file.Name.EndsWith("tif") == false)
                            continue;

                        directoryNode.Items.Add(new TreeViewItem { Header = file.Name });
                    }
                }
                return directoryNode;
            }
            catch(Exception)
            {
                // Any exception, for example when a folder cannot be read, drops that whole folder
                // node. The loop above skips the null child.
                return null;
            }
        }

        /// <summary>
        /// Reads only the top level of the folder. It returns bare file names, without dot-files,
        /// sorted with the default string comparer.
        /// </summary>
        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> files = new List<string>();
            string[] fileArray = Directory.GetFiles(folder);

            foreach (string fi in fileArray)
            {
                if (Path.GetFileName(fi).StartsWith("."))
                    continue;
                files.Add(Path.GetFileName(fi));
            }
            files = files.OrderBy(x => x).ToList();
            return files;

        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Commas become periods so that the invariant-culture parse below accepts either one:
            // "12,5" becomes "12.5", which gives 12.5.
            WidthTextBox.Text = WidthTextBox.Text.Replace(',', '.');
            HeightTextBox.Text = HeightTextBox.Text.Replace(',', '.');


            // The window is hidden during insertion and shown again on both success and failure.
            Hide();
            try
            {
                Properties.Settings.Default.ImageWidth = WidthTextBox.Text;
                Properties.Settings.Default.ImageHeight = HeightTextBox.Text;
                Properties.Settings.Default.Save();
                var selectedItem  = (DevicesTreeView.SelectedItem as TreeViewItem);
                string mapPathToImage = GetFullPath(selectedItem);

                // The relative path from the tree is appended to the image folder. With nothing
                // selected, GetFullPath returns "" and the path ends in a backslash.
                string pathToImage = Properties.Settings.Default.PathToImageFolder + "\\" + mapPathToImage;
                string Name;

                string manufacturer = ManufacturerCombobox.Text;
                string model = ModelCombobox.Text;
                // Gives "Manufacturer Model". In quick form the manufacturer combo is disabled,
                // but its text is still used here.
                Name = manufacturer + " " + model;


                InsertImage.AttachRasterImage(pathToImage, Name, SysnameCombobox.Text, QuantityTextBox.Text, QuantityCheckBox.IsChecked.Value, Convert.ToDouble(WidthTextBox.Text, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(HeightTextBox.Text, System.Globalization.CultureInfo.InvariantCulture),QuickFormCheckBox.IsChecked.Value);
                Show();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                Show();
            }
        }

        private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Builds the preview from the selected item's string form appended to the image
                // folder. Any failure leaves the preview and size label as they were.
                PreviewImage.Source = new BitmapImage(new Uri(Properties.Settings.Default.PathToImageFolder + "\\" + DevicesTreeView.SelectedItem.ToString()));
                SizeLabel.Content = Math.Round(PreviewImage.Source.Width).ToString() + "x" + Math.Round(PreviewImage.Source.Height).ToString();
            }
            catch(Exception)
            {

            }

        }



        private void ManufacturerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the typed model before reloading, so a model from the previous manufacturer
            // does not stay in the box.
            ModelCombobox.Text = "";
            GetModelsFromDatabase();
            ModelCombobox.ItemsSource = _models;
        }

        /// <summary>
        /// Reads the Model column of Full_Table from the file named after the selected
        /// manufacturer in the configured database folder. Any failure, including no selection,
        /// leaves the model list empty.
        /// </summary>
        private void GetModelsFromDatabase()
        {
            try
            {
                string sql = "SELECT Model from Full_Table";
                // The database file is named after the selected manufacturer with an ".xml"
                // extension and is opened as SQLite version 3.
                string connectionString = "Data Source = " + Properties.Settings.Default.PathToDatabaseFolder + "\\" + ManufacturerCombobox.SelectedItem.ToString() + ".xml;Version=3";
                string filed = "Model";

                _models = SoftDatabase.ReturnList(connectionString, sql, filed);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // The old list is still the combo's source, so clearing it empties the model
                // choices.
                _models.Clear();
                ModelCombobox.ItemsSource = _models;
            }
        }


        /// <summary>
        /// Keeps the aspect ratio by deriving height from width. For a 1200x800 preview and width
        /// 30, the height is 800*30/1200 = 20. An unparsable width leaves TryParse at 0, so the
        /// height becomes "0".
        /// </summary>
        private void AlignWidthCheckBox_Checked(object sender, RoutedEventArgs e)
        {

            WidthTextBox.Text = WidthTextBox.Text.Replace(',', '.');
            HeightTextBox.Text = HeightTextBox.Text.Replace(',', '.');

            string width = WidthTextBox.Text.Replace(',', '.');
            double widthToConvert;
            double.TryParse(width, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out widthToConvert);
            // ImageSource sizes are in WPF device-independent units, so the ratio uses the
            // displayed proportions, not the raw pixel counts.
            HeightTextBox.Text = (Math.Round(PreviewImage.Source.Height * widthToConvert / PreviewImage.Source.Width, 1)).ToString(System.Globalization.CultureInfo.InvariantCulture);

            HeightTextBox.Text = HeightTextBox.Text.Replace(',', '.');
        }

        /// <summary>
        /// The mirror of width alignment: for a 1200x800 preview and height 20, the width is
        /// 1200*20/800 = 30.
        /// </summary>
        private void AlignHeightCheckBox_Checked(object sender, RoutedEventArgs e)
        {


            WidthTextBox.Text = WidthTextBox.Text.Replace(',', '.');
            HeightTextBox.Text = HeightTextBox.Text.Replace(',', '.');

            string height = HeightTextBox.Text.Replace(',', '.');
            double heightToConvert;
            double.TryParse(height, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out heightToConvert);
            WidthTextBox.Text = (Math.Round(PreviewImage.Source.Width * heightToConvert /PreviewImage.Source.Height, 1)).ToString(System.Globalization.CultureInfo.InvariantCulture);

            WidthTextBox.Text = WidthTextBox.Text.Replace(',', '.');
        }



        private void WidthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks a keystroke whose text contains anything other than digits, period or comma.
            // Both separators are allowed because they are normalised later.
            Regex regex = new Regex("[^0-9.,]+");
             e.Handled = regex.IsMatch(e.Text);
        }

        private void HeightTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9.,]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The quantity accepts digits only.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Selecting a folder node makes the BitmapImage constructor throw, so the catch keeps the
        /// last preview.
        /// </summary>
        private void DevicesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedItem = (DevicesTreeView.SelectedItem as TreeViewItem);
            string mapPathToImage = GetFullPath(selectedItem);


            try
            {

                PreviewImage.Source = new BitmapImage(new Uri(Properties.Settings.Default.PathToImageFolder + "\\" + mapPathToImage));
                // The label shows the preview size rounded to one decimal, for example "1200x800".
                SizeLabel.Content = Math.Round(PreviewImage.Source.Width,1).ToString() + "x" + Math.Round(PreviewImage.Source.Height, 1).ToString();
                SetInitialData();
                if (QuickFormCheckBox.IsChecked == true)
                {
                    // In quick form the Description box receives the relative path, such as
                    // "Cams\a.png".
                    ModelCombobox.Text = mapPathToImage;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Walks up through the visual tree and prefixes each ancestor header except the root's,
        /// because the root is the folder already held in the setting. For example, "Images" &gt;
        /// "Cams" &gt; "a.png" gives "Cams\a.png". A null node gives "".
        /// </summary>
        public string GetFullPath(TreeViewItem node)
        {
            try
            {
                // track back to the top until parent is null
                if (node == null) throw new ArgumentNullException();
                string fullPath = Convert.ToString(node.Header);
                for (var item = GetParentItem(node); item != null; item = GetParentItem(item))
                {
                    if (GetParentItem(item) != null)
                        fullPath = item.Header?.ToString() + "\\" + fullPath;
                }
                return fullPath;
            }catch(Exception ex)
            {
                    return "";
            }
        }
        /// <summary>
        /// Climbs visual parents until it reaches a TreeViewItem. It returns null for a top-level
        /// item, whose ancestors reach the TreeView without passing through another item.
        /// </summary>
        private static TreeViewItem GetParentItem(TreeViewItem item)
        {
            for (var parent = VisualTreeHelper.GetParent(item); parent != null; parent = VisualTreeHelper.GetParent(parent))
                if (parent is TreeViewItem)
                    return (TreeViewItem)parent;

            return null;
        }


        private void DevicesSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            
        }


        private void WidthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void HeightTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void ChangeFolderBTN_Click(object sender, RoutedEventArgs e)
        {
            GetInitialForTreeView(initial: false);
        }

        /// <summary>
        /// Reports whether a preview image is currently loaded.
        /// </summary>
        public bool IsImageNotNull()
        {
            if (PreviewImage.Source == null)
                return false;
            else
                return true;
        }

        private void QuickFormCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Quick form relabels Model as Description and disables the manufacturer and sysname
        /// inputs. Each branch persists the flag, and a null IsChecked changes nothing.
        /// </summary>
        private void CheckFormStatus()

        {
            if (QuickFormCheckBox.IsChecked == true)
            {
                ModelLabel.Content = "Description";
                ManufacturerCombobox.IsEnabled = false;
                SysnameCombobox.IsEnabled = false;
                Properties.Settings.Default.IsSimple = true;
                Properties.Settings.Default.Save();
            }
            else if (QuickFormCheckBox.IsChecked == false)
            {
                ModelLabel.Content = "Model";
                ManufacturerCombobox.IsEnabled = true;
                SysnameCombobox.IsEnabled = true;
                Properties.Settings.Default.IsSimple = false;
                Properties.Settings.Default.Save();
            }
        }

        private void QuickFormCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Wired to Click, so the layout follows user toggles. The constructor calls
            // CheckFormStatus directly for the saved state.
            CheckFormStatus();
        }
    }

    public static class StringExtension
    {
        /// <summary>
        /// Takes the first number-like match, which may use '.' or the given decimal symbol, and
        /// converts that symbol to the current culture's separator before parsing. With the default
        /// ',' symbol, "abc 12,5 mm" gives 12.5 on a culture that uses '.'. No match returns 0.
        /// </summary>
        public static double DoubleParseAdvanced(this string strToParse, char decimalSymbol = ',')
        {
            string doubleMatch = Regex.Match(strToParse, @"([-]?[0-9]+)([\s])?([0-9]+)?[." + decimalSymbol + @"]?([0-9 ]+)?([0-9]+)?").Value;
            if (doubleMatch.Length > 0 && strToParse.Contains(doubleMatch))
            {
                string systemDecimalSymbol = System.Windows.Forms.Application.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                doubleMatch = doubleMatch.Replace(".", systemDecimalSymbol).Replace(decimalSymbol.ToString(), systemDecimalSymbol);
                return double.Parse(doubleMatch);
            }
            else return 0;
        }
    }
}
