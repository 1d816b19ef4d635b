using System;
using System.Windows;
using AdvancedBunch.Additional;

namespace AdvancedBunch.GUI
{
    /// <summary>
    /// The Breakwires window: one button per tool. The window closes before its tool runs, so that
    /// the tool's prompts work in the drawing.
    /// </summary>
    public partial class BreakLineGUI : Window
    {
        public BreakLineGUI()
        {
            InitializeComponent();
        }

        private void BreakWiresBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
            new BL();
        }

        private void ArrowsBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
            new FEATH();
        }

        private void HopsBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
            new Hops();
        }

        /// <summary>
        /// Asks for a series of cable names (prefix, start number, suffix, quantity, step), then marks
        /// both ends of each cable in turn; numbers below 10 get a leading zero, as the other tools'.
        /// </summary>
        private void MarkCablesBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
            MarkCables markCables = new MarkCables();
            if (markCables.ShowDialog() != true) return;
            int start = Convert.ToInt32(markCables.ReturnStartNumber());
            int quantity = Convert.ToInt32(markCables.ReturnQuantity());
            int step = Convert.ToInt32(markCables.ReturnStep());
            for (int i = 0; i < quantity; i++)
            {
                string cableName = $"{markCables.ReturnPrefix()}{start + i * step:00}{markCables.ReturnSuffix()}";
                MarkLines.MarkCables(cableName, "");
            }
        }
    }
}
