/*
 * A dialog that collects a letter, a digits-only start number and a suffix. The values are copied
 * from the text boxes only on Submit and are read back through the three Return methods.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.CodeDom;

namespace Scheme_Manager.GUI
{
    public partial class CableRename : Window
    {
        /// <summary>
        /// All three stay null unless Submit was clicked.
        /// </summary>
        string _firstLetter;
        string _startNumber;
        string _suffix;

        public CableRename()
        {
            InitializeComponent();
        }

        private void StartNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input is blocked if it contains any non-digit, but an empty start number still
            // passes.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            _firstLetter = FirstLetterTextBox.Text;
            _startNumber = StartNumberTextBox.Text;
            _suffix = SuffixTextBox.Text;
            DialogResult = true;
            Close();
        }

        public string ReturnLetter()
        {
            return _firstLetter;
        }

        public string ReturnNumber()
        {
            return _startNumber;
        }

        public string ReturnSuffix()
        {
            return _suffix;
        }

    }
}
