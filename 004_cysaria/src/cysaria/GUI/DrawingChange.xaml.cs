/*
 * Dialog that lets the user pick an image file from a folder tree and enter a manufacturer and
 * model, or a description in quick mode, then close with DialogResult true so the caller can read
 * the choices through the Return methods. The constructor takes its folders from application
 * settings. Image files feed the tree through the recursive CreateDirectoryNode, and database file
 * names, shown without extension, fill the manufacturer box. Choosing a manufacturer loads its
 * models through SoftDatabase.ReturnList. GetFullPath turns a tree selection into a path relative
 * to the image folder, and the quick-form checkbox both reshapes the form and is saved back to
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectoryInfo = System.IO.DirectoryInfo;
using File = System.IO.File;

namespace cysaria.GUI
{
    public partial class DrawingChange
    {
        /// <summary>
        /// Replaced on each manufacturer change and then bound as the model box's item source.
        /// </summary>
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        private List<string> _files = new List<string>();
        /// <summary>
        /// Filled by SubmitBTN_Click, and _filePath is also set on each successful preview; the
        /// Return methods read these once the dialog has closed.
        /// </summary>
        private string _manufacturer;
        private string _model;
        private string _sysname;
        private string _filePath;

        public DrawingChange()
        {
            InitializeComponent();
            _files = GetFilesFromFolder(Properties.Settings.Default.PathToImageFolder);
            _manufacturers = GetFilesFromFolder(Properties.Settings.Default.PathToDatabaseFolder);
            // Extensions are stripped for display, and GetModelsFromDatabase appends ".xml" to the
            // selected name to locate the file again.
            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            ListDirectory(DevicesTreeView, Properties.Settings.Default.PathToImageFolder);
            // Restores the saved quick-form state, then CheckFormStatus applies it to the form;
            // that call also saves the setting again.
            QuickFormCheckBox.IsChecked = Properties.Settings.Default.IsSimple;
            CheckFormStatus();
        }

        public string ReturnFullModel()
        {
            // Joined with one space; before any submit both parts are null, so the result is a
            // single space.
            return _manufacturer + " " + _model;
        }

        public string ReturnFilePath()
        {
            return _filePath;
        }

        public string ReturnSysname()
        {
            return _sysname;
        }

        /// <summary>
        /// Returns bare file names from the top level of folder only, skips names starting with a
        /// dot, and sorts them with the default string comparer, so {"b.db", ".x", "a.db"} gives
        /// {"a.db", "b.db"}.
        /// </summary>
        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> temp = new List<string>();

            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                if (Path.GetFileName(file).StartsWith(".")) continue;
                temp.Add(Path.GetFileName(file));
            }

            temp = temp.OrderBy(x => x).ToList();
            return temp;
        }

        private void DevicesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            TreeViewItem item = DevicesTreeView.SelectedItem as TreeViewItem;
            string nodeItem = GetFullPath(item);

            try
            {
                // If building the image throws, the catch keeps both the previous preview and the
                // previous _filePath.
                PreviewImage.Source =
                    new BitmapImage(new Uri(Properties.Settings.Default.PathToImageFolder + "\\" + nodeItem));
                _filePath = Properties.Settings.Default.PathToImageFolder + "\\" + nodeItem;

                if (QuickFormCheckBox.IsChecked == true)
                {
                    // In quick mode the description box receives the relative path, for example
                    // "Pumps\p1.png".
                    ModelCombobox.Text = nodeItem;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        private void ListDirectory(TreeView treeView, string path)
        {
            treeView.Items.Clear();
            var rootDirectoryInfo = new DirectoryInfo(path);
            treeView.Items.Add(CreateDirectoryNode(rootDirectoryInfo));
        }

        /// <summary>
        /// Each folder node lists its subfolders first, then its files whose names end in jpg,
        /// jpeg, png, bmp or tiff. The check is case-sensitive, so "a.PNG" is left out, and only
        /// files, not folders, are skipped for a leading dot.
        /// </summary>
        private static TreeViewItem CreateDirectoryNode(DirectoryInfo directoryInfo)
        {
            var directoryNode = new TreeViewItem { Header = directoryInfo.Name };
            foreach (var directory in directoryInfo.GetDirectories())
                directoryNode.Items.Add(CreateDirectoryNode(directory));

            foreach (var file in directoryInfo.GetFiles())
            {
                if (file.Name.StartsWith(".")) continue;
                if (!file.Name.EndsWith("jpg") && !file.Name.EndsWith("jpeg") && !file.Name.EndsWith("png") &&
                    !file.Name.EndsWith("bmp") && !file.Name.EndsWith("tiff"))
                    continue;
                directoryNode.Items.Add(new TreeViewItem { Header = file.Name });
            }

            return directoryNode;
        }

        private void ManufacturerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared before reloading so that a model typed for the previous manufacturer does
            // not remain.
            ModelCombobox.Text = "";
            GetModelsFromDatabase();
            ModelCombobox.ItemsSource = _models;
        }

        /// <summary>
        /// Each manufacturer is a SQLite version 3 file named after it with ".xml" in the
        /// configured database folder. Any failure leaves an empty model list.
        /// </summary>
        private void GetModelsFromDatabase()
        {
            try
            {
                string command = "SELECT Model from Full_Table";
                string connectionString = "Data Source = " + Properties.Settings.Default.PathToDatabaseFolder + "\\" +
                              ManufacturerCombobox.SelectedItem.ToString() + ".xml;Version=3";
                // Must name the column selected in command, since ReturnList reads each row by
                // this name.
                string select = "Model";

                _models = SoftDatabase.ReturnList(connectionString, command, select);
            }
            catch (Exception e)
            {
                string santity = e.Message;
                _models.Clear();
                ModelCombobox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Takes the typed text rather than the selected items, so free-typed values are kept. With
        /// no tree selection, the dialog stays open.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            _manufacturer = ManufacturerCombobox.Text;
            _model = ModelCombobox.Text;

            TreeViewItem item = DevicesTreeView.SelectedItem as TreeViewItem;
            if (item == null) return;
            string nodeItem = GetFullPath(item);
            _filePath = Properties.Settings.Default.PathToImageFolder + "\\" + nodeItem;

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Prepends every ancestor header except the topmost one, which is the image folder itself.
        /// For "Images" &gt; "Pumps" &gt; "p1.png" the result is "Pumps\p1.png", and selecting the
        /// root returns just its own header.
        /// </summary>
        public string GetFullPath(TreeViewItem node)
        {
            if (node == null) throw new ArgumentNullException();
            string fullPath = Convert.ToString(node.Header);
            for (TreeViewItem parent = GetParentItem(node); parent != null; parent = GetParentItem(parent))
            {
                if (GetParentItem(parent) != null) fullPath = parent.Header?.ToString() + "\\" + fullPath;
            }

            return fullPath;
        }


        /// <summary>
        /// Walks up the visual tree rather than the logical one and returns the nearest
        /// TreeViewItem ancestor, or null for a root node.
        /// </summary>
        private static TreeViewItem GetParentItem(TreeViewItem item)
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(item);
                 parent != null;
                 parent = VisualTreeHelper.GetParent(parent))
                if (parent is TreeViewItem treeViewItem)
                    return treeViewItem;

            return null;
        }

        /// <summary>
        /// A null IsChecked changes nothing. Otherwise each call writes IsSimple and saves
        /// settings, and quick mode disables the manufacturer box and relabels the model field as a
        /// description.
        /// </summary>
        private void CheckFormStatus()
        {
            if (QuickFormCheckBox.IsChecked == true)
            {
                ModelLabel.Content = "Description";
                ManufacturerCombobox.IsEnabled = false;
                Properties.Settings.Default.IsSimple = true;
                Properties.Settings.Default.Save();
            }
            else if (QuickFormCheckBox.IsChecked == false)
            {
                ModelLabel.Content = "Model";
                ManufacturerCombobox.IsEnabled = true;
                Properties.Settings.Default.IsSimple = false;
                Properties.Settings.Default.Save();
            }
        }

        private void QuickFormCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckFormStatus();
        }
    }
}
