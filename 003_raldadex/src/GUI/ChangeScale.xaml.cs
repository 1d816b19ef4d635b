/*
 * Dialog that edits a scale as two numbers and returns them joined as "first:second". While the
 * user types, both text boxes accept only digits and dots, but the starting values passed in are
 * shown as given.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace raldadex.GUI
{
    /// <summary>
    /// Interakční logika pro ChangeScale.xaml
    /// </summary>
    public partial class ChangeScale : Window
    {
        #region "Variables"
        private static readonly Regex _regex = new Regex("[^0-9.]+"); //regex that matches disallowed text
        private string _scale = "";
        #endregion
        public ChangeScale(string first, string second)//for both sides(first= 1, second = 50;)
        {
            InitializeComponent();
            FirstScaleTextBox.Text = first;
            SecondScaleTextBox.Text = second;
        }

        #region "Event methods"
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // For example "1" and "50" give "1:50"; the text is not checked as a number, so "1..2"
            // is passed through unchanged.
            _scale = string.Format("{0}:{1}", FirstScaleTextBox.Text, SecondScaleTextBox.Text);
            DialogResult = true;
            Close();
        }
        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Returns an empty string after a cancel, because only submit sets _scale.
        /// </summary>
        public string GetScale()
        {
            return _scale;
        }

        
        #endregion

        #region "Text Box input control"
        private static bool IsTextAllowed(string text)
        {
            // Text is allowed only when it holds no disallowed character at all: "12.5" passes,
            // while "1a" is rejected.
            return !_regex.IsMatch(text);
        }

        private void FirstScaleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled keeps the typed text from reaching the box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void SecondScaleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }
        #endregion

    }
}
