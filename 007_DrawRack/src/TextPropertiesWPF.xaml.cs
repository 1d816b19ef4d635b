/*
 * A modal dialog that collects a text size and a width factor. Both fields are prefilled from
 * saved user settings, and typing is restricted to digits and dots. Submit parses both fields,
 * stores them in the GalririoTextProperty instance and in the settings, saves the settings and
 * closes with DialogResult true. GetTextProperties hands the same instance back, so its values
 * stay 0 until Submit runs.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Text.RegularExpressions;

using dbg = System.Diagnostics.Debug;

using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
namespace DrawRack
{
    public partial class TextPropertiesWPF : System.Windows.Window
    {
        /// <summary>
        /// Returned by GetTextProperties and filled only in SubmitBTN_Click.
        /// </summary>
        GalririoTextProperty _avtp = new GalririoTextProperty();
        public TextPropertiesWPF()
        {
            InitializeComponent();
            // The saved number is converted with the current culture and may contain a comma;
            // GetDouble accepts either separator.
            TextSizeTextBox.Text = global::DrawRack.Properties.Settings.Default.TextSize.ToString();
            WidthFactorTextBox.Text = global::DrawRack.Properties.Settings.Default.WidthFactor.ToString();
        }
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Both values are set before the caller's ShowDialog returns, so GetTextProperties
            // sees them.
            this.DialogResult = true;
            _avtp.TextSize = GetDouble(TextSizeTextBox.Text, 0d);
            global::DrawRack.Properties.Settings.Default.TextSize = GetDouble(TextSizeTextBox.Text, 0d);
            _avtp.WidthFactor = GetDouble(WidthFactorTextBox.Text, 0d);
            global::DrawRack.Properties.Settings.Default.WidthFactor = GetDouble(WidthFactorTextBox.Text, 0d);
            global::DrawRack.Properties.Settings.Default.Save();
            Close();
        }
        public GalririoTextProperty GetTextProperties()
        {
            return _avtp;
        }
        /// <summary>
        /// Commas become dots before parsing with "." as the decimal separator. A failed parse
        /// leaves result at 0, which is returned: "2,5" gives 2.5, while "" and "1..2" give 0.
        /// </summary>
        public double GetDouble(string value, double defaultValue)
        {
            value = value.Replace(",", ".");
            double result;
            Double.TryParse(value, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." }, out result);
            return result;
        }

        private void TextSizeTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space does not reach PreviewTextInput, so it is blocked here instead.
            if (e.Key == System.Windows.Input.Key.Space) e.Handled = true;
        }
        private void TextSizeTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !IsDigitsAndDotAllowed(e.Text);
        }
        private static bool IsDigitsAndDotAllowed( string text)
        {
            // Matches any run of characters other than digits and ".", so "5a" is rejected and
            // "1.5" allowed.
            Regex regex = new Regex("[^0-9.]+"); // regex that matches disallowed text
            return !regex.IsMatch(text);
        }

      
        private void WidthFactorTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !IsDigitsAndDotAllowed(e.Text);
        }

        private void WidthFactorTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space) e.Handled = true;
        }
    }
    /// <summary>
    /// Plain holder for the two values passed from the dialog to TextProperties.
    /// </summary>
    public class GalririoTextProperty
    {
        public double TextSize { get; set; }
        public double WidthFactor { get; set; }
        public GalririoTextProperty()
        { }
    }
}
