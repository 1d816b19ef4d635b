using System.Collections.Generic;
using System.Windows;
using Scheme_Manager.Attributes.Static;

namespace Scheme_Manager.Attributes.GUI
{
    /// <summary>
    /// The Parameters table of the database file in the folder: lists, adds and deletes parameters.
    /// </summary>
    public partial class ParametersList : Window
    {
        private readonly string _filePath;
        private readonly string _fileName;

        public ParametersList(string filePath, string fileName)
        {
            InitializeComponent();
            _filePath = filePath;
            _fileName = fileName;
            // Each item pairs an id (Key) with a name (Value), and the Delete button uses the Key.
            ParametersListBox.ItemsSource = ProjectAttributesMethods.GetParameters(filePath, fileName);
        }

        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            // Blank input is ignored. Other text is stored as typed, untrimmed, and an existing
            // name is simply added again.
            if (string.IsNullOrWhiteSpace(ParameterTextBox.Text)) return;
            ProjectAttributesMethods.RunParameterQuery(ProjectAttributesMethods.Connection(_filePath, _fileName), "INSERT INTO Parameters (parameter) VALUES (@value)", ParameterTextBox.Text);
            ParameterTextBox.Text = "";
            // Reloading from the file shows the new row with the id the database gave it.
            ParametersListBox.ItemsSource = ProjectAttributesMethods.GetParameters(_filePath, _fileName);
        }

        private void DeleteBTN_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected row nothing is deleted.
            if (!(ParametersListBox.SelectedItem is KeyValuePair<string, string> parameter)) return;
            // Only the Parameters row is removed; values stored under this id in ProjectAttributes
            // stay in their table.
            ProjectAttributesMethods.RunParameterQuery(ProjectAttributesMethods.Connection(_filePath, _fileName), "DELETE FROM Parameters WHERE id = @value", parameter.Key);
            ParametersListBox.ItemsSource = ProjectAttributesMethods.GetParameters(_filePath, _fileName);
        }

        private void CloseBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
