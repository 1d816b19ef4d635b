using System;
using System.Windows.Forms;

namespace FillRack
{
    /// <summary>
    /// A dialog that shows one message with an OK button.
    /// </summary>
    public class Error : System.Windows.Forms.Form
    {
        private Label Message_Label;
        private Button OK_BTN;

        private System.ComponentModel.IContainer components = null;

        public Error(string message)
        {
            InitializeComponent();
            Message_Label.Text = message;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Message_Label = new System.Windows.Forms.Label();
            this.OK_BTN = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Message_Label
            // 
            this.Message_Label.Location = new System.Drawing.Point(12, 12);
            this.Message_Label.Name = "Message_Label";
            this.Message_Label.Size = new System.Drawing.Size(402, 60);
            this.Message_Label.TabIndex = 0;
            // 
            // OK_BTN
            // 
            this.OK_BTN.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK_BTN.Location = new System.Drawing.Point(175, 85);
            this.OK_BTN.Name = "OK_BTN";
            this.OK_BTN.Size = new System.Drawing.Size(75, 23);
            this.OK_BTN.TabIndex = 1;
            this.OK_BTN.Text = "OK";
            this.OK_BTN.UseVisualStyleBackColor = true;
            // 
            // Error
            // 
            this.AcceptButton = this.OK_BTN;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 120);
            this.Controls.Add(this.OK_BTN);
            this.Controls.Add(this.Message_Label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Error";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BELDAVIO";
            this.ResumeLayout(false);
        }
    }
}
