namespace BELDAVIO
{
    partial class RenameSysnameAndIP
    {
        private System.ComponentModel.IContainer components = null;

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
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.Sysname_Prefix = new System.Windows.Forms.TextBox();
            this.Sysname_Index = new System.Windows.Forms.TextBox();
            this.Sysname_Suffix = new System.Windows.Forms.TextBox();
            this.Sysname = new System.Windows.Forms.CheckBox();
            this.IP = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.IP_Mask1 = new System.Windows.Forms.TextBox();
            this.IP_Mask2 = new System.Windows.Forms.TextBox();
            this.IP_Mask3 = new System.Windows.Forms.TextBox();
            this.IP_Mask4 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.UniqueSysnameCheckBox = new System.Windows.Forms.CheckBox();
            this.Iterator = new System.Windows.Forms.NumericUpDown();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Iterator)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(147, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Prefix";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(246, 38);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Index";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(317, 38);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Suffix";
            // 
            // Sysname_Prefix
            // 
            this.Sysname_Prefix.Location = new System.Drawing.Point(96, 55);
            this.Sysname_Prefix.Name = "Sysname_Prefix";
            this.Sysname_Prefix.Size = new System.Drawing.Size(123, 20);
            this.Sysname_Prefix.TabIndex = 5;
            // 
            // Sysname_Index
            // 
            this.Sysname_Index.Location = new System.Drawing.Point(201, 34);
            this.Sysname_Index.Name = "Sysname_Index";
            this.Sysname_Index.Size = new System.Drawing.Size(71, 20);
            this.Sysname_Index.TabIndex = 6;
            this.Sysname_Index.TextChanged += new System.EventHandler(this.Sysname_Index_TextChanged);
            this.Sysname_Index.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Sysname_Index_KeyPress);
            // 
            // Sysname_Suffix
            // 
            this.Sysname_Suffix.Location = new System.Drawing.Point(278, 34);
            this.Sysname_Suffix.Name = "Sysname_Suffix";
            this.Sysname_Suffix.Size = new System.Drawing.Size(61, 20);
            this.Sysname_Suffix.TabIndex = 7;
            // 
            // Sysname
            // 
            this.Sysname.AutoSize = true;
            this.Sysname.Location = new System.Drawing.Point(30, 59);
            this.Sysname.Name = "Sysname";
            this.Sysname.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Sysname.Size = new System.Drawing.Size(59, 17);
            this.Sysname.TabIndex = 13;
            this.Sysname.Text = "Enable";
            this.Sysname.UseVisualStyleBackColor = true;
            this.Sysname.CheckedChanged += new System.EventHandler(this.Sysname_CheckedChanged);
            // 
            // IP
            // 
            this.IP.AutoSize = true;
            this.IP.Location = new System.Drawing.Point(5, 33);
            this.IP.Name = "IP";
            this.IP.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.IP.Size = new System.Drawing.Size(59, 17);
            this.IP.TabIndex = 14;
            this.IP.Text = "Enable";
            this.IP.UseVisualStyleBackColor = true;
            this.IP.CheckedChanged += new System.EventHandler(this.IP_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(25, 252);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(115, 24);
            this.button1.TabIndex = 15;
            this.button1.Text = "Change Selected";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // IP_Mask1
            // 
            this.IP_Mask1.Location = new System.Drawing.Point(71, 29);
            this.IP_Mask1.MaxLength = 3;
            this.IP_Mask1.Name = "IP_Mask1";
            this.IP_Mask1.Size = new System.Drawing.Size(41, 20);
            this.IP_Mask1.TabIndex = 16;
            this.IP_Mask1.TextChanged += new System.EventHandler(this.IP_Mask1_TextChanged);
            this.IP_Mask1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP_Mask1_KeyPress);
            // 
            // IP_Mask2
            // 
            this.IP_Mask2.Location = new System.Drawing.Point(125, 29);
            this.IP_Mask2.MaxLength = 3;
            this.IP_Mask2.Name = "IP_Mask2";
            this.IP_Mask2.Size = new System.Drawing.Size(41, 20);
            this.IP_Mask2.TabIndex = 17;
            this.IP_Mask2.TextChanged += new System.EventHandler(this.IP_Mask2_TextChanged);
            this.IP_Mask2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP_Mask2_KeyPress);
            // 
            // IP_Mask3
            // 
            this.IP_Mask3.Location = new System.Drawing.Point(178, 29);
            this.IP_Mask3.MaxLength = 3;
            this.IP_Mask3.Name = "IP_Mask3";
            this.IP_Mask3.Size = new System.Drawing.Size(41, 20);
            this.IP_Mask3.TabIndex = 18;
            this.IP_Mask3.TextChanged += new System.EventHandler(this.IP_Mask3_TextChanged);
            this.IP_Mask3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP_Mask3_KeyPress);
            // 
            // IP_Mask4
            // 
            this.IP_Mask4.Location = new System.Drawing.Point(231, 29);
            this.IP_Mask4.MaxLength = 3;
            this.IP_Mask4.Name = "IP_Mask4";
            this.IP_Mask4.Size = new System.Drawing.Size(41, 20);
            this.IP_Mask4.TabIndex = 19;
            this.IP_Mask4.TextChanged += new System.EventHandler(this.IP_Mask4_TextChanged);
            this.IP_Mask4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP_Mask4_KeyPress);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label7.Location = new System.Drawing.Point(111, 28);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(17, 25);
            this.label7.TabIndex = 20;
            this.label7.Text = ".";
            this.label7.Click += new System.EventHandler(this.label7_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label8.Location = new System.Drawing.Point(164, 28);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(17, 25);
            this.label8.TabIndex = 21;
            this.label8.Text = ".";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label9.Location = new System.Drawing.Point(217, 28);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(17, 25);
            this.label9.TabIndex = 22;
            this.label9.Text = ".";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.IP_Mask4);
            this.groupBox1.Controls.Add(this.IP_Mask3);
            this.groupBox1.Controls.Add(this.IP);
            this.groupBox1.Controls.Add(this.IP_Mask2);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.IP_Mask1);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Location = new System.Drawing.Point(25, 96);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(439, 68);
            this.groupBox1.TabIndex = 23;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Set 1st IP-address";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.UniqueSysnameCheckBox);
            this.groupBox2.Controls.Add(this.Sysname_Suffix);
            this.groupBox2.Controls.Add(this.Sysname_Index);
            this.groupBox2.Location = new System.Drawing.Point(25, 21);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(439, 66);
            this.groupBox2.TabIndex = 24;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Set 1st Sysname";
            // 
            // UniqueSysnameCheckBox
            // 
            this.UniqueSysnameCheckBox.AutoSize = true;
            this.UniqueSysnameCheckBox.Location = new System.Drawing.Point(360, 34);
            this.UniqueSysnameCheckBox.Name = "UniqueSysnameCheckBox";
            this.UniqueSysnameCheckBox.Size = new System.Drawing.Size(60, 17);
            this.UniqueSysnameCheckBox.TabIndex = 8;
            this.UniqueSysnameCheckBox.Text = "Unique";
            this.UniqueSysnameCheckBox.UseVisualStyleBackColor = true;
            // 
            // Iterator
            // 
            this.Iterator.Location = new System.Drawing.Point(169, 19);
            this.Iterator.Name = "Iterator";
            this.Iterator.Size = new System.Drawing.Size(90, 20);
            this.Iterator.TabIndex = 11;
            this.Iterator.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.Iterator);
            this.groupBox3.Location = new System.Drawing.Point(25, 169);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(439, 55);
            this.groupBox3.TabIndex = 25;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Set iterator";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(352, 253);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(112, 23);
            this.button2.TabIndex = 26;
            this.button2.Text = "Change all versions";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // RenameSysnameAndIP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(476, 288);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Sysname);
            this.Controls.Add(this.Sysname_Prefix);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RenameSysnameAndIP";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " ";
            this.Load += new System.EventHandler(this.Rename_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Iterator)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox Sysname_Prefix;
        private System.Windows.Forms.TextBox Sysname_Index;
        private System.Windows.Forms.TextBox Sysname_Suffix;
        private System.Windows.Forms.CheckBox Sysname;
        private System.Windows.Forms.CheckBox IP;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox IP_Mask1;
        private System.Windows.Forms.TextBox IP_Mask2;
        private System.Windows.Forms.TextBox IP_Mask3;
        private System.Windows.Forms.TextBox IP_Mask4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown Iterator;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox UniqueSysnameCheckBox;
    }
}
