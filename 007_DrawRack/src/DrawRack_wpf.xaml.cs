using System.Windows;
using System.Windows.Input;

namespace DrawRack
{
    /// <summary>
    /// The DrawRack command's window: it starts the frame drawing, the slot/row numbers toggle and
    /// the card text size. Each button closes the window, then its job prompts in the drawing.
    /// </summary>
    public partial class DrawRack_wpf : Window
    {
        public DrawRack_wpf()
        {
            InitializeComponent();
        }

        private void DrawFrameBTN_Click(object sender, RoutedEventArgs e)
        {
            // Slots and rows divide the frame's sides, so both must be at least 1.
            if (!int.TryParse(SlotsTextBox.Text, out int slots) || !int.TryParse(RowsTextBox.Text, out int rows) || slots < 1 || rows < 1)
            {
                MessageBox.Show("Enter the numbers of slots and rows.");
                return;
            }
            Close();
            new DrawFrame(slots, rows, VerticalRBTN.IsChecked == true ? "V" : "H");
        }

        private void SlotNumbersBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
            new HUH_Slots();
        }

        private void TextSizeBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
            new TextProperties();
        }

        private void Digits_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !char.IsDigit(e.Text, 0);
        }
    }
}
