/*
 * A modal dialog that records which outline radio button is checked when Submit is pressed. The
 * caller reads that choice through ReturnBoxType after the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.CodeDom;

namespace Scheme_Manager.GUI
{
    public partial class BoundingBox : Window
    {
        /// <summary>
        /// Stays empty if the dialog closes without Submit or if no button is checked.
        /// </summary>
        string _boxType = "";

        public BoundingBox()
        {
            InitializeComponent();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (NoneOutRBTN.IsChecked == true) _boxType = "None";
            if (RectangleOutRBTN.IsChecked == true) _boxType = "Rectangle";
            // The Cuboid button yields the text "Parallelogram", and callers compare against these
            // exact strings.
            if (CuboidOutRBTN.IsChecked == true) _boxType = "Parallelogram";
            if (HexagonOutRBTN.IsChecked == true) _boxType = "Hexagon";
            DialogResult = true;
            Close();
        }

        public string ReturnBoxType()
        {
            return _boxType;
        }
    }
}
