/*
 * WPF window whose submit button hides it, passes "Draw" or "Select" to a new ab, then shows
 * itself again as a modal dialog.
 */
using System.Windows;
using System.Windows.Controls;


namespace ClassLibrary1
{
    /// <summary>
    /// Interaction logic for ABOC.xaml
    /// </summary>
    public partial class ABOC : Window
    {
        public ABOC()
        {
            InitializeComponent();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            // IsChecked is a nullable bool, so both unchecked (false) and indeterminate (null)
            // fall through to "Select".
            string selected_option = DrawPolylineRBTN.IsChecked == true ? "Draw" : "Select";

            ab AOC_oBOC = new ab(selected_option);
            this.ShowDialog();
        }
    }
}
