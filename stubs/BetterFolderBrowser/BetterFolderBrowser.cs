// Stand-in for the WK BetterFolderBrowser dialog (not served by any package registry): it hands the
// work on to the WinForms FolderBrowserDialog, which picks one folder (so Multiselect is kept but
// SelectedFolder is always that one folder).
using System.Windows.Forms;

namespace WK.Libraries.BetterFolderBrowserNS
{
    public class BetterFolderBrowser
    {
        public string Title { get; set; } = "";
        public string RootFolder { get; set; } = "";
        public bool Multiselect { get; set; }
        public string SelectedFolder { get; private set; } = "";

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Title, SelectedPath = RootFolder })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedFolder = dialog.SelectedPath;
                return result;
            }
        }
    }
}
