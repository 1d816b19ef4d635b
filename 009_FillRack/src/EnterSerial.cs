/*
 * A small dialog that asks for a serial number. OK copies the text into a static field and closes
 * the active form, and callers read that value through getEnteredSerial once the dialog has
 * closed. Because the field is static, all instances share it and it outlives the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FillRack
{
    public class EnterSerial : System.Windows.Forms.Form
    {
        static string SerialNumber = "";
        
        private TextBox From_Client_TextBox;
        private Button From_Client_OK_BTN;
        private Button Serial_Number_Cancel_BTN; 

        private System.ComponentModel.IContainer components = null;
        public EnterSerial()
        {
            InitializeComponent();
            // Resets the shared value so that a cancel or a window close leaves an empty string,
            // not a previous entry.
            SerialNumber = "";
        }

        

        private void From_Client_Cancel_BTN_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Form.ActiveForm.Close();
        }

        private void From_Client_OK_BTN_Click(object sender, EventArgs e)
        {
            SerialNumber = From_Client_TextBox.Text;
            System.Windows.Forms.Form.ActiveForm.Close();
        }
        /// <summary>
        /// Returns an empty string unless OK was pressed on the current instance.
        /// </summary>
        public string getEnteredSerial()
        {
            return SerialNumber;
        }
        private void Serial_Number_Cancel_BTN_Click(object sender, EventArgs e)
        {
            // Closes this dialog, then closes whichever form becomes active after it, twice, so
            // the windows that opened the dialog are dismissed too.
            this.Close();
            System.Windows.Forms.Form.ActiveForm.Close();
            System.Windows.Forms.Form.ActiveForm.Close(); 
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
            this.From_Client_TextBox = new System.Windows.Forms.TextBox();
            this.From_Client_OK_BTN = new System.Windows.Forms.Button();
            this.Serial_Number_Cancel_BTN = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // From_Client_TextBox
            // 
            this.From_Client_TextBox.Location = new System.Drawing.Point(12, 31);
            this.From_Client_TextBox.Name = "From_Client_TextBox";
            this.From_Client_TextBox.Size = new System.Drawing.Size(402, 20);
            this.From_Client_TextBox.TabIndex = 0;
            // 
            // From_Client_OK_BTN
            // 
            this.From_Client_OK_BTN.Location = new System.Drawing.Point(12, 85);
            this.From_Client_OK_BTN.Name = "From_Client_OK_BTN";
            this.From_Client_OK_BTN.Size = new System.Drawing.Size(75, 23);
            this.From_Client_OK_BTN.TabIndex = 1;
            this.From_Client_OK_BTN.Text = "OK";
            this.From_Client_OK_BTN.UseVisualStyleBackColor = true;
            this.From_Client_OK_BTN.Click += new System.EventHandler(this.From_Client_OK_BTN_Click);
            // 
            // Serial_Number_Cancel_BTN
            // 
            this.Serial_Number_Cancel_BTN.Location = new System.Drawing.Point(330, 85);
            this.Serial_Number_Cancel_BTN.Name = "Serial_Number_Cancel_BTN";
            this.Serial_Number_Cancel_BTN.Size = new System.Drawing.Size(75, 23);
            this.Serial_Number_Cancel_BTN.TabIndex = 2;
            this.Serial_Number_Cancel_BTN.Text = "Cancel";
            this.Serial_Number_Cancel_BTN.UseVisualStyleBackColor = true;
            this.Serial_Number_Cancel_BTN.Click += new System.EventHandler(this.Serial_Number_Cancel_BTN_Click);
            // 
            // EnterSerial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 135);
            this.Controls.Add(this.Serial_Number_Cancel_BTN);
            this.Controls.Add(this.From_Client_OK_BTN);
            this.Controls.Add(this.From_Client_TextBox);
            this.Name = "EnterSerial";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EnterSerial";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
