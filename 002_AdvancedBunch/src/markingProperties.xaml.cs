/*
 * A dialog collects a prefix, start number and suffix; OK copies the three text boxes into fields
 * and closes the window, after which the Return methods give the caller those values, or null if
 * OK was never clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Text.RegularExpressions;

namespace AdvancedBunch
{
    /// <summary>
    /// Interaction logic for markingProperties.xaml
    /// </summary>
    public partial class MarkingProperties : Window
    {
        string _firstPart;
        string _startNumber;
        string _suffix;
        public MarkingProperties()
        {
            InitializeComponent();
        }

        private void OK_BTN_Click(object sender, RoutedEventArgs e)
        {
            _firstPart = FirstPart_TextBox.Text;
            _startNumber = StartNumber_TextBox.Text;
            _suffix = Suffix_TextBox.Text;
            Close();
        }
        public string ReturnFirstPart()
        {
            return _firstPart;
        }
        public string ReturnStartNumber()
        {
            return _startNumber;
        }
        public string ReturnSuffix()
        {
            return _suffix;
        }

        private void StartNumber_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Marks typed input containing any non-digit as handled so the box rejects it: "12a"
            // is blocked, "12" passes.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }
    }
}
