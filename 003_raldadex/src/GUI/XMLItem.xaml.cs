/*
 * Dialog window for entering or editing an XML.XMLItem. The item constructor copies an item's
 * fields into the text boxes. Submit builds a new item only when width and height parse as
 * doubles. The caller opens the window with ShowDialog and, on a true result, reads the new item
 * from GetXMLItem; the passed-in item is left unchanged.
 */
using raldadex.XML;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace raldadex.GUI
{
    /// <summary>
    /// Interaction logic for xmlItem.xaml
    /// </summary>
    public partial class XMLItem : Window
    {
        private XML.XMLItem xmlOut;
        public XMLItem()
        {
            InitializeComponent();
        }
        public XMLItem(XML.XMLItem xml)
        {
            InitializeComponent();
            ModelTextBox.Text = xml.Model;
            TypeTextBox.Text = xml.Type;
            WidthTextBox.Text = xml.Width.ToString();
            HeightTextBox.Text = xml.Height.ToString();
            SystemTextBox.Text = xml.System;
        }
        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            double width, height;
            if (!double.TryParse(WidthTextBox.Text, out width) || !double.TryParse(HeightTextBox.Text, out height))
            {
                MessageBox.Show("Width and Height must be numbers.");
                return;
            }
            xmlOut = new XML.XMLItem();
            xmlOut.Model = ModelTextBox.Text;
            xmlOut.Type = TypeTextBox.Text;
            xmlOut.Width = width;
            xmlOut.Height = height;
            xmlOut.System = SystemTextBox.Text;
            // Setting DialogResult only works for a window opened with ShowDialog; otherwise WPF
            // throws InvalidOperationException.
            this.DialogResult = true;
            Close();
        }
        /// <summary>
        /// Returns null after Cancel or a close without Submit, since only a successful Submit sets
        /// xmlOut.
        /// </summary>
        public XML.XMLItem GetXMLItem()
        {
            return xmlOut;
        }
        /// <summary>
        /// Matches any run of characters other than digits and dots, so typed text containing one
        /// is rejected. Several dots still pass; the TryParse check in Submit catches those.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.]+");

        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        private void WidthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void HeightTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }
    }
}
