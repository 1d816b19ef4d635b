using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace CreatePanel.GUI
{
    /// <summary>
    /// Asks for the text size and width factor, and whether they go to the panel's name
    /// (TERMNAME/PATCHNAME) and to its connector type (TYPE).
    /// </summary>
    public partial class TextPropertiesWPF : System.Windows.Window
    {
        GalririoTextProperty _avtp = new GalririoTextProperty();
        public TextPropertiesWPF()
        {
            InitializeComponent();
        }
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            _avtp.TextSize = GetDouble(TextSizeTextBox.Text, 0d);
            _avtp.WidthFactor = GetDouble(WidthFactorTextBox.Text, 0d);
            _avtp.Sysname = SysnameCheckBox.IsChecked == true;
            _avtp.Connector = ConnectorCheckBox.IsChecked == true;
            // Setting DialogResult on a modal window closes it.
            this.DialogResult = true;
        }
        public GalririoTextProperty GetTextProperties()
        {
            return _avtp;
        }
        /// <summary>
        /// A comma is read as a decimal point; text that does not parse gives defaultValue.
        /// </summary>
        public double GetDouble(string value, double defaultValue)
        {
            double result;
            if (!Double.TryParse(value.Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result))
                result = defaultValue;
            return result;
        }

        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space raises no PreviewTextInput event, so it is blocked here.
            if (e.Key == System.Windows.Input.Key.Space) e.Handled = true;
        }
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = Regex.IsMatch(e.Text, "[^0-9.,]");
        }
    }
    public class GalririoTextProperty
    {
        public double TextSize { get; set; }
        public double WidthFactor { get; set; }
        public bool Sysname { get; set; }
        public bool Connector { get; set; }
    }
}
