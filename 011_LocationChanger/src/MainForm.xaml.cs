/*
 * Dialog that collects the frame type, start slot index and slot count as raw strings.
 * SubmitBTN_Click copies the controls into fields and closes with DialogResult true, after which
 * the caller reads them through the Return methods. Both text boxes filter typed characters so
 * only digits reach them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace LocationChanger
{
    public partial class MainForm : Window
    {
        string _type;
        string _startIndex;
        string _slots;
        public MainForm()
        {
            InitializeComponent();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // If no radio button is checked, _type stays null.
            if (FullTypeRBTN.IsChecked == true)
                _type = "Full";
            if (InputTypeRBTN.IsChecked == true)
                _type = "Input";
            if (OutputTypeRBTN.IsChecked == true)
                _type = "Output";

            // This may be empty; the caller turns an empty index into -1.
            _startIndex = StartIndexTextBox.Text;

            _slots = SlotsTextBox.Text;

            DialogResult = true;
            Close();
        }

        public string ReturnType()
        {
            return _type;
        }
        public string ReturnIndex()
        {
            return _startIndex;
        }

        public string ReturnSlots()
        {
            return _slots;
        }


        private void StartIndexTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void SlotsTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The digit 0 is rejected here, so a typed count never contains a zero.
            Regex regex = new Regex("[^1-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
