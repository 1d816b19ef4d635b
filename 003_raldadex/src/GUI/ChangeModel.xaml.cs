/*
 * Dialog for choosing a manufacturer and one of its models, returned joined into one string.
 * Manufacturers come from the file names in a shared folder, and picking one opens the matching
 * SQLite file and loads its Model column into the second combo box. Submit requires both
 * selections before it builds the result, and cancelling leaves the result empty.
 */
using raldadex.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DotNetKit.Windows.Controls;
using System.IO;
using System.Data.SQLite;

namespace raldadex.GUI
{
    /// <summary>
    /// Interakční logika pro ChangeModel.xaml
    /// </summary>
    public partial class ChangeModel : Window
    {
        #region "Variables"
        private const string SharedLibraryFolder = "C:\\Users\\Public\\SharedLibrary";
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        private string _fullModel = "";
        #endregion
        public ChangeModel()
        {
            InitializeComponent();
            // _manufacturers keeps names with extensions, but the combo box shows them without, so
            // the selected item is the bare name.
            _manufacturers = GetFilesFromFolder(SharedLibraryFolder);
            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
        }

        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> partsOfPath = new List<string>();
            string[] files = System.IO.Directory.GetFiles(folder);
            foreach (var file in files)
            {
                // Names starting with a dot are skipped and never offered.
                if (Path.GetFileName(file).StartsWith("."))
                    continue;

                partsOfPath.Add(Path.GetFileName(file));
            }
            // Sorted so the manufacturers appear in alphabetical order.
            partsOfPath = partsOfPath.OrderBy(x => x).ToList();
            return partsOfPath;
        }

        #region "Event methods"
        private void ManufacturerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the text first drops any model left over from the previous manufacturer.
            ModelCombobox.Text = "";
            GetModelsFromDatabase();
            // GetModelsFromDatabase replaces the _models reference, so ItemsSource must be
            // reassigned after it for the new list to show.
            ModelCombobox.ItemsSource = _models;
        }

        /// <summary>
        /// Gets models from selected database.
        /// </summary>
        private void GetModelsFromDatabase()
        {
            try
            {
                
                string querystring = "SELECT Model from Full_Table";
                // The file name is rebuilt from the shown name plus ".xml", so selecting "X" opens
                // "X.xml" in the shared folder.
                string connectionString = string.Format("Data Source = {0}\\{1}.xml;Version=3", SharedLibraryFolder, ManufacturerCombobox.SelectedItem.ToString());
                string propertyToGet = "Model";
                _models = SQLiteMethods.ReturnList(connectionString, querystring, propertyToGet);
                             
            }
            catch (Exception ex)
            {
                // On any failure, such as a missing file or no selection, the current list is
                // emptied and the combo box shows nothing.
                string message = ex.Message;
                _models.Clear();
                ModelCombobox.ItemsSource = _models;
            }
            
        }

       

        /// <summary>
        /// Saves selected values.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (ManufacturerCombobox.SelectedItem == null || ModelCombobox.SelectedItem == null)
                return;

            // Manufacturer and model are joined by one space, so "X" and "M1" give "X M1".
            _fullModel = string.Format("{0} {1}", ManufacturerCombobox.SelectedItem.ToString(), ModelCombobox.SelectedItem.ToString());
            DialogResult = true;
            Close();
        }
        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string GetFullModel()
        {
            return _fullModel;
        }
        #endregion
    }
}
