namespace BELDAVIO
{
    partial class BELDAVIO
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ExpandBTN = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ChB_All = new System.Windows.Forms.CheckBox();
            this.Video = new System.Windows.Forms.CheckBox();
            this.Audio = new System.Windows.Forms.CheckBox();
            this.Network = new System.Windows.Forms.CheckBox();
            this.PowerSupply = new System.Windows.Forms.CheckBox();
            this.Intercom = new System.Windows.Forms.CheckBox();
            this.Control = new System.Windows.Forms.CheckBox();
            this.Hybrid = new System.Windows.Forms.CheckBox();
            this.Sync = new System.Windows.Forms.CheckBox();
            this.RF = new System.Windows.Forms.CheckBox();
            this.Fiber = new System.Windows.Forms.CheckBox();
            this.PoE = new System.Windows.Forms.CheckBox();
            this.Data = new System.Windows.Forms.CheckBox();
            this.AudioAnalog = new System.Windows.Forms.CheckBox();
            this.VideoAnalog = new System.Windows.Forms.CheckBox();
            this.Move = new System.Windows.Forms.Button();
            this.MoveAtt_BTN = new System.Windows.Forms.Button();
            this.Rename_BTN = new System.Windows.Forms.Button();
            this.Unique_Checkbox = new System.Windows.Forms.CheckBox();
            this.Database_Selected = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.Add = new System.Windows.Forms.Button();
            this.panel1 = new MyPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ExpandBTN
            // 
            this.ExpandBTN.Location = new System.Drawing.Point(335, 670);
            this.ExpandBTN.Name = "ExpandBTN";
            this.ExpandBTN.Size = new System.Drawing.Size(39, 40);
            this.ExpandBTN.TabIndex = 69;
            this.ExpandBTN.Text = ">";
            this.ExpandBTN.UseVisualStyleBackColor = true;
            this.ExpandBTN.Click += new System.EventHandler(this.ExpandBTN_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBox4);
            this.groupBox2.Location = new System.Drawing.Point(12, 537);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(315, 125);
            this.groupBox2.TabIndex = 68;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Device's description";
            // 
            // textBox4
            // 
            this.textBox4.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.textBox4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox4.Location = new System.Drawing.Point(6, 27);
            this.textBox4.Multiline = true;
            this.textBox4.Name = "textBox4";
            this.textBox4.ReadOnly = true;
            this.textBox4.Size = new System.Drawing.Size(303, 92);
            this.textBox4.TabIndex = 23;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ChB_All);
            this.groupBox1.Controls.Add(this.Video);
            this.groupBox1.Controls.Add(this.Audio);
            this.groupBox1.Controls.Add(this.Network);
            this.groupBox1.Controls.Add(this.PowerSupply);
            this.groupBox1.Controls.Add(this.Intercom);
            this.groupBox1.Controls.Add(this.Control);
            this.groupBox1.Controls.Add(this.Hybrid);
            this.groupBox1.Controls.Add(this.Sync);
            this.groupBox1.Controls.Add(this.RF);
            this.groupBox1.Controls.Add(this.Fiber);
            this.groupBox1.Controls.Add(this.PoE);
            this.groupBox1.Controls.Add(this.Data);
            this.groupBox1.Controls.Add(this.AudioAnalog);
            this.groupBox1.Controls.Add(this.VideoAnalog);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Location = new System.Drawing.Point(224, 137);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(103, 395);
            this.groupBox1.TabIndex = 67;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Filters";
            this.groupBox1.UseCompatibleTextRendering = true;
            // 
            // ChB_All
            // 
            this.ChB_All.AutoSize = true;
            this.ChB_All.Location = new System.Drawing.Point(7, 29);
            this.ChB_All.Name = "ChB_All";
            this.ChB_All.Size = new System.Drawing.Size(70, 17);
            this.ChB_All.TabIndex = 35;
            this.ChB_All.Text = "Select All";
            this.ChB_All.UseVisualStyleBackColor = true;
            this.ChB_All.CheckedChanged += new System.EventHandler(this.ChB_All_CheckedChanged);
            // 
            // Video
            // 
            this.Video.AutoSize = true;
            this.Video.Location = new System.Drawing.Point(7, 73);
            this.Video.Name = "Video";
            this.Video.Size = new System.Drawing.Size(85, 17);
            this.Video.TabIndex = 7;
            this.Video.Text = "Video Digital";
            this.Video.UseVisualStyleBackColor = true;
            this.Video.CheckedChanged += new System.EventHandler(this.Video_CheckedChanged);
            // 
            // Audio
            // 
            this.Audio.AutoSize = true;
            this.Audio.Location = new System.Drawing.Point(7, 117);
            this.Audio.Name = "Audio";
            this.Audio.Size = new System.Drawing.Size(85, 17);
            this.Audio.TabIndex = 8;
            this.Audio.Text = "Audio Digital";
            this.Audio.UseVisualStyleBackColor = true;
            this.Audio.CheckedChanged += new System.EventHandler(this.Audio_CheckedChanged);
            // 
            // Network
            // 
            this.Network.AutoSize = true;
            this.Network.Location = new System.Drawing.Point(7, 161);
            this.Network.Name = "Network";
            this.Network.Size = new System.Drawing.Size(66, 17);
            this.Network.TabIndex = 9;
            this.Network.Text = "Network";
            this.Network.UseVisualStyleBackColor = true;
            this.Network.CheckedChanged += new System.EventHandler(this.Network_CheckedChanged);
            // 
            // PowerSupply
            // 
            this.PowerSupply.AutoSize = true;
            this.PowerSupply.Location = new System.Drawing.Point(7, 271);
            this.PowerSupply.Name = "PowerSupply";
            this.PowerSupply.Size = new System.Drawing.Size(91, 17);
            this.PowerSupply.TabIndex = 10;
            this.PowerSupply.Text = "Power Supply";
            this.PowerSupply.UseVisualStyleBackColor = true;
            this.PowerSupply.CheckedChanged += new System.EventHandler(this.PowerSupply_CheckedChanged);
            // 
            // Intercom
            // 
            this.Intercom.AutoSize = true;
            this.Intercom.Location = new System.Drawing.Point(7, 359);
            this.Intercom.Name = "Intercom";
            this.Intercom.Size = new System.Drawing.Size(67, 17);
            this.Intercom.TabIndex = 34;
            this.Intercom.Text = "Intercom";
            this.Intercom.UseVisualStyleBackColor = true;
            this.Intercom.CheckedChanged += new System.EventHandler(this.Intercom_CheckedChanged);
            // 
            // Control
            // 
            this.Control.AutoSize = true;
            this.Control.Location = new System.Drawing.Point(7, 183);
            this.Control.Name = "Control";
            this.Control.Size = new System.Drawing.Size(59, 17);
            this.Control.TabIndex = 11;
            this.Control.Text = "Control";
            this.Control.UseVisualStyleBackColor = true;
            this.Control.CheckedChanged += new System.EventHandler(this.Control_CheckedChanged);
            // 
            // Hybrid
            // 
            this.Hybrid.AutoSize = true;
            this.Hybrid.Location = new System.Drawing.Point(7, 337);
            this.Hybrid.Name = "Hybrid";
            this.Hybrid.Size = new System.Drawing.Size(56, 17);
            this.Hybrid.TabIndex = 33;
            this.Hybrid.Text = "Hybrid";
            this.Hybrid.UseVisualStyleBackColor = true;
            this.Hybrid.CheckedChanged += new System.EventHandler(this.Hybrid_CheckedChanged);
            // 
            // Sync
            // 
            this.Sync.AutoSize = true;
            this.Sync.Location = new System.Drawing.Point(7, 205);
            this.Sync.Name = "Sync";
            this.Sync.Size = new System.Drawing.Size(50, 17);
            this.Sync.TabIndex = 15;
            this.Sync.Text = "Sync";
            this.Sync.UseVisualStyleBackColor = true;
            this.Sync.CheckedChanged += new System.EventHandler(this.Sync_CheckedChanged);
            // 
            // RF
            // 
            this.RF.AutoSize = true;
            this.RF.Location = new System.Drawing.Point(7, 315);
            this.RF.Name = "RF";
            this.RF.Size = new System.Drawing.Size(40, 17);
            this.RF.TabIndex = 32;
            this.RF.Text = "RF";
            this.RF.UseVisualStyleBackColor = true;
            this.RF.CheckedChanged += new System.EventHandler(this.RF_CheckedChanged);
            // 
            // Fiber
            // 
            this.Fiber.AutoSize = true;
            this.Fiber.Location = new System.Drawing.Point(7, 227);
            this.Fiber.Name = "Fiber";
            this.Fiber.Size = new System.Drawing.Size(49, 17);
            this.Fiber.TabIndex = 16;
            this.Fiber.Text = "Fibre";
            this.Fiber.UseVisualStyleBackColor = true;
            this.Fiber.CheckedChanged += new System.EventHandler(this.Fiber_CheckedChanged);
            // 
            // PoE
            // 
            this.PoE.AutoSize = true;
            this.PoE.Location = new System.Drawing.Point(7, 293);
            this.PoE.Name = "PoE";
            this.PoE.Size = new System.Drawing.Size(46, 17);
            this.PoE.TabIndex = 31;
            this.PoE.Text = "PoE";
            this.PoE.UseVisualStyleBackColor = true;
            this.PoE.CheckedChanged += new System.EventHandler(this.PoE_CheckedChanged);
            // 
            // Data
            // 
            this.Data.AutoSize = true;
            this.Data.Location = new System.Drawing.Point(7, 249);
            this.Data.Name = "Data";
            this.Data.Size = new System.Drawing.Size(49, 17);
            this.Data.TabIndex = 26;
            this.Data.Text = "Data";
            this.Data.UseVisualStyleBackColor = true;
            this.Data.CheckedChanged += new System.EventHandler(this.Data_CheckedChanged);
            // 
            // AudioAnalog
            // 
            this.AudioAnalog.AutoSize = true;
            this.AudioAnalog.Location = new System.Drawing.Point(7, 139);
            this.AudioAnalog.Name = "AudioAnalog";
            this.AudioAnalog.Size = new System.Drawing.Size(89, 17);
            this.AudioAnalog.TabIndex = 29;
            this.AudioAnalog.Text = "Audio Analog";
            this.AudioAnalog.UseVisualStyleBackColor = true;
            this.AudioAnalog.CheckedChanged += new System.EventHandler(this.AudioAnalog_CheckedChanged);
            // 
            // VideoAnalog
            // 
            this.VideoAnalog.AutoSize = true;
            this.VideoAnalog.Location = new System.Drawing.Point(7, 95);
            this.VideoAnalog.Name = "VideoAnalog";
            this.VideoAnalog.Size = new System.Drawing.Size(89, 17);
            this.VideoAnalog.TabIndex = 28;
            this.VideoAnalog.Text = "Video Analog";
            this.VideoAnalog.UseVisualStyleBackColor = true;
            this.VideoAnalog.CheckedChanged += new System.EventHandler(this.VideoAnalog_CheckedChanged);
            // 
            // Move
            // 
            this.Move.Location = new System.Drawing.Point(121, 670);
            this.Move.Name = "Move";
            this.Move.Size = new System.Drawing.Size(98, 40);
            this.Move.TabIndex = 66;
            this.Move.Text = "Move Comments";
            this.Move.UseVisualStyleBackColor = true;
            this.Move.Click += new System.EventHandler(this.Move_Click);
            // 
            // MoveAtt_BTN
            // 
            this.MoveAtt_BTN.Location = new System.Drawing.Point(229, 670);
            this.MoveAtt_BTN.Name = "MoveAtt_BTN";
            this.MoveAtt_BTN.Size = new System.Drawing.Size(98, 40);
            this.MoveAtt_BTN.TabIndex = 65;
            this.MoveAtt_BTN.Text = "Move\r\nAttribute";
            this.MoveAtt_BTN.UseVisualStyleBackColor = true;
            this.MoveAtt_BTN.Click += new System.EventHandler(this.MoveAtt_BTN_Click);
            // 
            // Rename_BTN
            // 
            this.Rename_BTN.Location = new System.Drawing.Point(12, 670);
            this.Rename_BTN.Name = "Rename_BTN";
            this.Rename_BTN.Size = new System.Drawing.Size(98, 40);
            this.Rename_BTN.TabIndex = 64;
            this.Rename_BTN.Text = "Edit\r\nSysname and IP";
            this.Rename_BTN.UseVisualStyleBackColor = true;
            this.Rename_BTN.Click += new System.EventHandler(this.Rename_BTN_Click);
            // 
            // Unique_Checkbox
            // 
            this.Unique_Checkbox.AutoSize = true;
            this.Unique_Checkbox.Location = new System.Drawing.Point(224, 112);
            this.Unique_Checkbox.Name = "Unique_Checkbox";
            this.Unique_Checkbox.Size = new System.Drawing.Size(103, 17);
            this.Unique_Checkbox.TabIndex = 63;
            this.Unique_Checkbox.Text = "Check Sysname";
            this.Unique_Checkbox.UseVisualStyleBackColor = true;
            // 
            // Database_Selected
            // 
            this.Database_Selected.AutoSize = true;
            this.Database_Selected.Location = new System.Drawing.Point(12, 10);
            this.Database_Selected.Name = "Database_Selected";
            this.Database_Selected.Size = new System.Drawing.Size(78, 13);
            this.Database_Selected.TabIndex = 62;
            this.Database_Selected.Text = "Manufacturers:";
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(12, 28);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(205, 21);
            this.comboBox2.TabIndex = 61;
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 60;
            this.label1.Text = "Groups of devices: ";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(12, 74);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(205, 21);
            this.comboBox1.TabIndex = 59;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 109);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(205, 20);
            this.textBox1.TabIndex = 57;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.VisibleChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(12, 137);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(205, 394);
            this.listBox1.TabIndex = 56;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // Add
            // 
            this.Add.Location = new System.Drawing.Point(224, 28);
            this.Add.Name = "Add";
            this.Add.Size = new System.Drawing.Size(103, 67);
            this.Add.TabIndex = 55;
            this.Add.Text = "Add to drawing";
            this.Add.UseVisualStyleBackColor = true;
            this.Add.Click += new System.EventHandler(this.Add_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(334, 655);
            this.panel1.TabIndex = 70;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(384, 12);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(368, 698);
            this.flowLayoutPanel1.TabIndex = 71;
            // 
            // BELDAVIO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 722);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.ExpandBTN);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Move);
            this.Controls.Add(this.MoveAtt_BTN);
            this.Controls.Add(this.Rename_BTN);
            this.Controls.Add(this.Unique_Checkbox);
            this.Controls.Add(this.Database_Selected);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.Add);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(780, 761);
            this.MinimumSize = new System.Drawing.Size(400, 761);
            this.Name = "BELDAVIO";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BELDAVIO®";
            this.Load += new System.EventHandler(this.BELDAVIO_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button ExpandBTN;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox ChB_All;
        private System.Windows.Forms.CheckBox Video;
        private System.Windows.Forms.CheckBox Audio;
        private System.Windows.Forms.CheckBox Network;
        private System.Windows.Forms.CheckBox PowerSupply;
        private System.Windows.Forms.CheckBox Intercom;
        private System.Windows.Forms.CheckBox Control;
        private System.Windows.Forms.CheckBox Hybrid;
        private System.Windows.Forms.CheckBox Sync;
        private System.Windows.Forms.CheckBox RF;
        private System.Windows.Forms.CheckBox Fiber;
        private System.Windows.Forms.CheckBox PoE;
        private System.Windows.Forms.CheckBox Data;
        private System.Windows.Forms.CheckBox AudioAnalog;
        private System.Windows.Forms.CheckBox VideoAnalog;
        private System.Windows.Forms.Button Move;
        private System.Windows.Forms.Button MoveAtt_BTN;
        private System.Windows.Forms.Button Rename_BTN;
        private System.Windows.Forms.CheckBox Unique_Checkbox;
        private System.Windows.Forms.Label Database_Selected;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button Add;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private MyPanel panel1;
    }
}
