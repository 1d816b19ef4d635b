// Stand-in for the DotNetKit AutoCompleteComboBox WPF control (not served by any package registry):
// an editable ComboBox whose typed text picks the matching item, which is all the windows use of it.
using System.Windows.Controls;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        public AutoCompleteComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }
    }
}
