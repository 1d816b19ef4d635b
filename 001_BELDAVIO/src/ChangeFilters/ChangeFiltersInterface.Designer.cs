namespace ChangeFilters
{
    partial class ChangeFiltersInterface
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Video = new System.Windows.Forms.CheckBox();
            this.Audio = new System.Windows.Forms.CheckBox();
            this.Network = new System.Windows.Forms.CheckBox();
            this.Control = new System.Windows.Forms.CheckBox();
            this.Sync = new System.Windows.Forms.CheckBox();
            this.Fibre = new System.Windows.Forms.CheckBox();
            this.PowerSupply = new System.Windows.Forms.CheckBox();
            this.Save = new System.Windows.Forms.Button();
            this.Data = new System.Windows.Forms.CheckBox();
            this.VideoAnalog = new System.Windows.Forms.CheckBox();
            this.AudioAnalog = new System.Windows.Forms.CheckBox();
            this.Intercom = new System.Windows.Forms.CheckBox();
            this.Hybrid = new System.Windows.Forms.CheckBox();
            this.RF = new System.Windows.Forms.CheckBox();
            this.PoE = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ChB_All = new System.Windows.Forms.CheckBox();
            this.Cancel_Btn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Video
            // 
            this.Video.AutoSize = true;
            this.Video.Location = new System.Drawing.Point(38, 70);
            this.Video.Name = "Video";
            this.Video.Size = new System.Drawing.Size(85, 17);
            this.Video.TabIndex = 1;
            this.Video.Text = "Video Digital";
            this.Video.UseVisualStyleBackColor = true;
            // 
            // Audio
            // 
            this.Audio.AutoSize = true;
            this.Audio.Location = new System.Drawing.Point(38, 117);
            this.Audio.Name = "Audio";
            this.Audio.Size = new System.Drawing.Size(85, 17);
            this.Audio.TabIndex = 2;
            this.Audio.Text = "Audio Digital";
            this.Audio.UseVisualStyleBackColor = true;
            // 
            // Network
            // 
            this.Network.AutoSize = true;
            this.Network.Location = new System.Drawing.Point(38, 165);
            this.Network.Name = "Network";
            this.Network.Size = new System.Drawing.Size(66, 17);
            this.Network.TabIndex = 3;
            this.Network.Text = "Network";
            this.Network.UseVisualStyleBackColor = true;
            // 
            // Control
            // 
            this.Control.AutoSize = true;
            this.Control.Location = new System.Drawing.Point(38, 188);
            this.Control.Name = "Control";
            this.Control.Size = new System.Drawing.Size(59, 17);
            this.Control.TabIndex = 4;
            this.Control.Text = "Control";
            this.Control.UseVisualStyleBackColor = true;
            // 
            // Sync
            // 
            this.Sync.AutoSize = true;
            this.Sync.Location = new System.Drawing.Point(38, 211);
            this.Sync.Name = "Sync";
            this.Sync.Size = new System.Drawing.Size(50, 17);
            this.Sync.TabIndex = 5;
            this.Sync.Text = "Sync";
            this.Sync.UseVisualStyleBackColor = true;
            // 
            // Fibre
            // 
            this.Fibre.AutoSize = true;
            this.Fibre.Location = new System.Drawing.Point(38, 234);
            this.Fibre.Name = "Fibre";
            this.Fibre.Size = new System.Drawing.Size(49, 17);
            this.Fibre.TabIndex = 6;
            this.Fibre.Text = "Fibre";
            this.Fibre.UseVisualStyleBackColor = true;
            // 
            // PowerSupply
            // 
            this.PowerSupply.AutoSize = true;
            this.PowerSupply.Location = new System.Drawing.Point(38, 280);
            this.PowerSupply.Name = "PowerSupply";
            this.PowerSupply.Size = new System.Drawing.Size(91, 17);
            this.PowerSupply.TabIndex = 7;
            this.PowerSupply.Text = "Power Supply";
            this.PowerSupply.UseVisualStyleBackColor = true;
            // 
            // Save
            // 
            this.Save.Location = new System.Drawing.Point(12, 429);
            this.Save.Name = "Save";
            this.Save.Size = new System.Drawing.Size(71, 27);
            this.Save.TabIndex = 8;
            this.Save.Text = "OK";
            this.Save.UseVisualStyleBackColor = true;
            this.Save.Click += new System.EventHandler(this.Save_Click);
            // 
            // Data
            // 
            this.Data.AutoSize = true;
            this.Data.Location = new System.Drawing.Point(38, 257);
            this.Data.Name = "Data";
            this.Data.Size = new System.Drawing.Size(49, 17);
            this.Data.TabIndex = 12;
            this.Data.Text = "Data";
            this.Data.UseVisualStyleBackColor = true;
            // 
            // VideoAnalog
            // 
            this.VideoAnalog.AutoSize = true;
            this.VideoAnalog.Location = new System.Drawing.Point(38, 94);
            this.VideoAnalog.Name = "VideoAnalog";
            this.VideoAnalog.Size = new System.Drawing.Size(89, 17);
            this.VideoAnalog.TabIndex = 13;
            this.VideoAnalog.Text = "Video Analog";
            this.VideoAnalog.UseVisualStyleBackColor = true;
            this.VideoAnalog.CheckedChanged += new System.EventHandler(this.VideoAnalog_CheckedChanged);
            // 
            // AudioAnalog
            // 
            this.AudioAnalog.AutoSize = true;
            this.AudioAnalog.Location = new System.Drawing.Point(38, 141);
            this.AudioAnalog.Name = "AudioAnalog";
            this.AudioAnalog.Size = new System.Drawing.Size(89, 17);
            this.AudioAnalog.TabIndex = 14;
            this.AudioAnalog.Text = "Audio Analog";
            this.AudioAnalog.UseVisualStyleBackColor = true;
            // 
            // Intercom
            // 
            this.Intercom.AutoSize = true;
            this.Intercom.Location = new System.Drawing.Point(38, 372);
            this.Intercom.Name = "Intercom";
            this.Intercom.Size = new System.Drawing.Size(67, 17);
            this.Intercom.TabIndex = 38;
            this.Intercom.Text = "Intercom";
            this.Intercom.UseVisualStyleBackColor = true;
            // 
            // Hybrid
            // 
            this.Hybrid.AutoSize = true;
            this.Hybrid.Location = new System.Drawing.Point(38, 349);
            this.Hybrid.Name = "Hybrid";
            this.Hybrid.Size = new System.Drawing.Size(56, 17);
            this.Hybrid.TabIndex = 37;
            this.Hybrid.Text = "Hybrid";
            this.Hybrid.UseVisualStyleBackColor = true;
            // 
            // RF
            // 
            this.RF.AutoSize = true;
            this.RF.Location = new System.Drawing.Point(38, 326);
            this.RF.Name = "RF";
            this.RF.Size = new System.Drawing.Size(40, 17);
            this.RF.TabIndex = 36;
            this.RF.Text = "RF";
            this.RF.UseVisualStyleBackColor = true;
            // 
            // PoE
            // 
            this.PoE.AutoSize = true;
            this.PoE.Location = new System.Drawing.Point(38, 303);
            this.PoE.Name = "PoE";
            this.PoE.Size = new System.Drawing.Size(46, 17);
            this.PoE.TabIndex = 35;
            this.PoE.Text = "PoE";
            this.PoE.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.Controls.Add(this.ChB_All);
            this.groupBox1.Controls.Add(this.Video);
            this.groupBox1.Controls.Add(this.Intercom);
            this.groupBox1.Controls.Add(this.Audio);
            this.groupBox1.Controls.Add(this.Hybrid);
            this.groupBox1.Controls.Add(this.Network);
            this.groupBox1.Controls.Add(this.RF);
            this.groupBox1.Controls.Add(this.Control);
            this.groupBox1.Controls.Add(this.PoE);
            this.groupBox1.Controls.Add(this.Sync);
            this.groupBox1.Controls.Add(this.AudioAnalog);
            this.groupBox1.Controls.Add(this.Fibre);
            this.groupBox1.Controls.Add(this.VideoAnalog);
            this.groupBox1.Controls.Add(this.PowerSupply);
            this.groupBox1.Controls.Add(this.Data);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(166, 409);
            this.groupBox1.TabIndex = 39;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select filters";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // ChB_All
            // 
            this.ChB_All.AutoSize = true;
            this.ChB_All.Location = new System.Drawing.Point(38, 36);
            this.ChB_All.Name = "ChB_All";
            this.ChB_All.Size = new System.Drawing.Size(70, 17);
            this.ChB_All.TabIndex = 39;
            this.ChB_All.Text = "Select All";
            this.ChB_All.UseVisualStyleBackColor = true;
            this.ChB_All.CheckedChanged += new System.EventHandler(this.ChB_All_CheckedChanged);
            // 
            // Cancel_Btn
            // 
            this.Cancel_Btn.Location = new System.Drawing.Point(110, 429);
            this.Cancel_Btn.Name = "Cancel_Btn";
            this.Cancel_Btn.Size = new System.Drawing.Size(68, 27);
            this.Cancel_Btn.TabIndex = 40;
            this.Cancel_Btn.Text = "Cancel";
            this.Cancel_Btn.UseVisualStyleBackColor = true;
            this.Cancel_Btn.Click += new System.EventHandler(this.Cancel_Btn_Click);
            // 
            // ChangeFiltersInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(189, 466);
            this.Controls.Add(this.Cancel_Btn);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(205, 505);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(205, 505);
            this.Name = "ChangeFiltersInterface";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GALRIRIO. Change Filters";
            this.Load += new System.EventHandler(this.Change_Filters_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox Video;
        private System.Windows.Forms.CheckBox Audio;
        private System.Windows.Forms.CheckBox Network;
        private System.Windows.Forms.CheckBox Control;
        private System.Windows.Forms.CheckBox Sync;
        private System.Windows.Forms.CheckBox Fibre;
        private System.Windows.Forms.CheckBox PowerSupply;
        private System.Windows.Forms.Button Save;
        private System.Windows.Forms.CheckBox Data;
        private System.Windows.Forms.CheckBox VideoAnalog;
        private System.Windows.Forms.CheckBox AudioAnalog;
        private System.Windows.Forms.CheckBox Intercom;
        private System.Windows.Forms.CheckBox Hybrid;
        private System.Windows.Forms.CheckBox RF;
        private System.Windows.Forms.CheckBox PoE;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox ChB_All;
        private System.Windows.Forms.Button Cancel_Btn;
    }
}
