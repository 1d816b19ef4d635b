using System.Windows;

namespace equipment_assignment.GUI
{
    /// <summary>
    /// Adds one entry to the assignment catalogue. ShowDialog returns true only when the entry
    /// was written; cancelling writes nothing.
    /// </summary>
    public partial class xmlEntityCreator : Window
    {
        public xmlEntityCreator()
        {
            InitializeComponent();
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            EquipmentAssignmentClass item = new EquipmentAssignmentClass();
            item.Family = FamilyTextBox.Text;
            item.Description = DescriptionTextBox.Text;
            item.Quantity = QuantityTextBox.Text;
            XML.AddToXML(equipment_assignment.Properties.Settings.Default.AssignmentFile, item);
            this.DialogResult = true;
            Close();
        }
    }
}
