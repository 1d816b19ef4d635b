/*
 * Holds a text string together with a WPF background colour.
 */
using System.Windows.Media;

namespace AdvancedBunch.VM
{
    public class ItemVM
    {
        public string Text { get; set; }
        public Color BackgroundColor { get; set; }
    }
}
