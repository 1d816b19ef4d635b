/*
 * Dialog that collects height, rotation angle and text narrowness as raw strings; the caller reads
 * them through the getters after ShowDialog returns true.
 */
using System.Windows;

namespace raldadex.GUI
{
    /// <summary>
    /// Логика взаимодействия для SymbolAttributes.xaml
    /// </summary>
    public partial class SymbolAttributes : Window
    {
        /// <summary>
        /// Set only in SubmitBTN_Click; until then these stay null and the getters return null.
        /// </summary>
        string _height;
        string _angle;
        string _narrowness;

        public SymbolAttributes()
        {
            InitializeComponent();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            _height = HeightTextBox.Text;
            _angle = RotateAngleTextBox.Text;
            _narrowness = TextNarrownessTextBox.Text;
            this.DialogResult = true;
            this.Close();
        }

        public string GetHeight()
        {
            return _height;
        }

        public string GetAngle()
        {
            return _angle;
        }

        public string GetNarrowness()
        {
            return _narrowness;
        }
    }
}
