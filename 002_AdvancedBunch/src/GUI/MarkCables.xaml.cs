/*
 * Dialog that collects a cable-marking prefix, start number, suffix, quantity and step as text,
 * stores them on Submit and exposes them through getter methods; the number, quantity and step
 * boxes reject typed non-digit input.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Application = System.Windows.Application;

namespace AdvancedBunch.GUI
{
    public partial class MarkCables : System.Windows.Window
    {
        /// <summary>
        /// The fields are static, so the values from the last Submit are shared by every instance
        /// and are returned even by a dialog closed without submitting; before any Submit they are
        /// empty strings.
        /// </summary>
        private static string _prefix = "";
        private static string _startNumber = "";
        private static string _suffix = "";
        private static string _quantity = "";
        private static string _step = "";
        public MarkCables()
        {
            InitializeComponent();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            _prefix = PrefixTextBox.Text;
            _startNumber = NumberTextBox.Text;
            _suffix = SuffixTextBox.Text;
            _quantity = QuantityTextBox.Text;
            _step = StepTextBox.Text;
            // Setting DialogResult to true is how a ShowDialog caller learns that the values were
            // submitted.
            this.DialogResult = true;
            this.Close();

        }
        public string ReturnPrefix()
        {
            return _prefix;
        }
        public string ReturnStartNumber()
        {
            return _startNumber;
        }
        public string ReturnSuffix()
        {
            return _suffix;
        }
        public string ReturnQuantity()
        {
            return _quantity;
        }
        public string ReturnStep()
        {
            return _step;
        }

        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any non-digit run, so the event is marked handled and that typed
            // text is dropped; a box can still be left empty, so callers must parse the returned
            // strings themselves.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void StepTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

        }

        private void NumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
