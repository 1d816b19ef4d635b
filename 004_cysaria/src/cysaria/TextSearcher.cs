/*
 * Attaches a case-insensitive substring filter to a collection view and refreshes the view on
 * every text change; both lambdas share the captured filterText.
 */
using System.Windows.Controls;
using System.ComponentModel;
namespace cysaria
{
    public class TextSearcher
    {
        public TextSearcher(ICollectionView filteredView, TextBox textBox, TreeView lb)
        {
            string filterText = "";
            filteredView.Filter = obj =>
            {
                // An empty filter shows every item; otherwise items that are not non-empty strings
                // are hidden, so "ab" keeps "Cab" but hides 42.
                if (string.IsNullOrEmpty(filterText)) return true;
                var str = obj as string;
                if (string.IsNullOrEmpty(str)) return false;
                int pos = str.IndexOf(filterText, 0,
                     System.StringComparison.InvariantCultureIgnoreCase);
                return pos > -1;
            };
            textBox.TextChanged += (_, __) =>
            {
                filterText = textBox.Text;
                filteredView.Refresh();
            };
        }
    }
}
