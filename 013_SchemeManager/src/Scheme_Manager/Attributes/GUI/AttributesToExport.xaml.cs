using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Scheme_Manager.Attributes.Static;

namespace Scheme_Manager.Attributes.GUI
{
    /// <summary>
    /// Lets the user choose which of the project's parameters the attribute table shows.
    /// </summary>
    public partial class AttributesToExport : Window
    {
        public AttributesToExport(string filePath)
        {
            InitializeComponent();
            ParametersListBox.ItemsSource = ProjectAttributesMethods.GetParameters(filePath).Select(p => p.Value).ToList();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The chosen parameters' names, in the list's order.
        /// </summary>
        public List<string> GetSelectedParameters()
        {
            return ParametersListBox.Items.Cast<string>().Where(p => ParametersListBox.SelectedItems.Contains(p)).ToList();
        }
    }
}
