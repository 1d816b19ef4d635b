using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CreatePanel.NumericUpDown
{
    /// <summary>
    /// A whole number in tbValue, which the window reads as text, with buttons that raise or lower
    /// it by one, not below 0.
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        public NumericUpDown()
        {
            InitializeComponent();
        }

        private void UpBTN_Click(object sender, RoutedEventArgs e)
        {
            int.TryParse(tbValue.Text, out int value);
            tbValue.Text = (value + 1).ToString();
        }

        private void DownBTN_Click(object sender, RoutedEventArgs e)
        {
            int.TryParse(tbValue.Text, out int value);
            if (value > 0) tbValue.Text = (value - 1).ToString();
        }

        private void tbValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !int.TryParse(e.Text, out _);
        }
    }
}
