// Stand-in for the Essy InputBox prompt (not served by any package registry): a small WinForms
// dialog with the message, a text box, OK and Cancel. OK gives the typed text, Cancel an empty string.
using System.Drawing;
using System.Windows.Forms;

namespace Essy.Tools.InputBox
{
    public static class InputBox
    {
        public static string ShowInputBox(string Prompt)
        {
            using (Form form = new Form())
            {
                Label label = new Label { Text = Prompt, Location = new Point(10, 10), Size = new Size(360, 40) };
                TextBox textBox = new TextBox { Location = new Point(10, 55), Width = 360 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(214, 85) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, 85) };
                form.Text = "Input";
                form.ClientSize = new Size(380, 120);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MaximizeBox = form.MinimizeBox = false;
                form.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? textBox.Text : "";
            }
        }
    }
}
