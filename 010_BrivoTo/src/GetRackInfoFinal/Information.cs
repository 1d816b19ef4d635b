using System.Windows.Forms;

namespace GetRackInfoFinal
{
    /// <summary>
    /// Окно сообщения: текст и кнопка OK
    /// </summary>
    public class Information : Form
    {
        public Information(string message)
        {
            Label text = new Label { Text = message, AutoSize = true, Location = new System.Drawing.Point(12, 12) };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(12, 40) };
            Controls.Add(text);
            Controls.Add(ok);
            AcceptButton = ok;
            AutoSize = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Information";
            TopMost = true;
        }
    }
}
