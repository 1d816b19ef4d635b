using System.Windows.Forms;

namespace AdvancedBunch
{
    /// <summary>Asks where the cable report (.xls) is saved.</summary>
    public class GetReport
    {
        /// <summary>
        /// The chosen path, or "" when the user cancels. An existing report is updated, not
        /// replaced, so choosing one asks no question.
        /// </summary>
        public string SaveFileAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Cable report";
                dialog.Filter = "Excel 97-2003 (*.xls)|*.xls";
                dialog.DefaultExt = "xls";
                dialog.OverwritePrompt = false;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
            }
        }
    }
}
