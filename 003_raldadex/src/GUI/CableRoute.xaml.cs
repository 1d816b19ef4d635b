/*
 * Dialog that asks for a cable route title, which GetTitle returns after the user submits; commas
 * are rejected as they are typed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace raldadex.GUI
{
    /// <summary>
    /// Interakční logika pro CableRoute.xaml
    /// </summary>
    public partial class CableRoute : Window
    {
        #region "Variables"
        private string _title;
        #endregion
        public CableRoute()
        {
            InitializeComponent();
        }

        #region "Event methods"
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            _title = TitleTextBox.Text;
            Close();
        }

        /// <summary>
        /// Returns null if the dialog closed without submitting, because only the submit handler
        /// sets _title.
        /// </summary>
        public string GetTitle()
        {
            return _title;
        }


        private void TitleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any character other than a comma, so a typed "a" passes while a
            // typed "," finds no match and is blocked.
            Regex regex = new Regex("[^,]");
            if (!regex.IsMatch(e.Text.ToString()))
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}
