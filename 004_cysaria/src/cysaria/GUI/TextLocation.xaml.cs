using System.Windows;
using System.Windows.Controls;

namespace cysaria.GUI
{
    /// <summary>
    /// Interaction logic for TextLocation.xaml
    /// </summary>
    public partial class TextLocation : Window
    {
        /// <summary>
        /// Window with no logic of its own; the layout defines an empty grid.
        /// </summary>
        public TextLocation()
        {
            InitializeComponent();
        }
    }
}
