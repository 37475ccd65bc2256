namespace BelnoRo.UI.Measurements.BlockingActionUI
{
    partial class EventLogReaderPanelUI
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbStartArguments = new System.Windows.Forms.ComboBox();
            this.btStart = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.gbDayPassword = new System.Windows.Forms.GroupBox();
            this.txtDayPassword = new System.Windows.Forms.TextBox();
            this.lbDayPassword = new System.Windows.Forms.Label();
            this.btHardwareReset = new System.Windows.Forms.Button();
            this.btGotoTransportMode = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.btTestChargeControl = new System.Windows.Forms.Button();
            this.btSetTime = new System.Windows.Forms.Button();
            this.btEraseLog = new System.Windows.Forms.Button();
            this.btBrowse = new System.Windows.Forms.Button();
            this.txtSavePath = new System.Windows.Forms.TextBox();
            this.gbDayPassword.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbStartArguments
            // 
            this.cbStartArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbStartArguments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStartArguments.FormattingEnabled = true;
            this.cbStartArguments.Location = new System.Drawing.Point(3, 3);
            this.cbStartArguments.Name = "cbStartArguments";
            this.cbStartArguments.Size = new System.Drawing.Size(290, 21);
            this.cbStartArguments.TabIndex = 14;
            this.cbStartArguments.SelectedIndexChanged += new System.EventHandler(this.cbStartArguments_SelectedIndexChanged);
            // 
            // btStart
            // 
            this.btStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btStart.Location = new System.Drawing.Point(299, 3);
            this.btStart.Name = "btStart";
            this.btStart.Size = new System.Drawing.Size(120, 23);
            this.btStart.TabIndex = 15;
            this.btStart.Text = "Read Event Log";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "csv";
            this.saveFileDialog.FileName = "FENRETO Event Log.csv";
            this.saveFileDialog.Filter = "Comma Seperated File|*.csv";
            // 
            // gbDayPassword
            // 
            this.gbDayPassword.Controls.Add(this.txtDayPassword);
            this.gbDayPassword.Controls.Add(this.lbDayPassword);
            this.gbDayPassword.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbDayPassword.Location = new System.Drawing.Point(3, 145);
            this.gbDayPassword.Name = "gbDayPassword";
            this.gbDayPassword.Size = new System.Drawing.Size(233, 40);
            this.gbDayPassword.TabIndex = 24;
            this.gbDayPassword.TabStop = false;
            this.gbDayPassword.Text = "Day Password";
            // 
            // txtDayPassword
            // 
            this.txtDayPassword.Location = new System.Drawing.Point(108, 13);
            this.txtDayPassword.Name = "txtDayPassword";
            this.txtDayPassword.ReadOnly = true;
            this.txtDayPassword.Size = new System.Drawing.Size(116, 20);
            this.txtDayPassword.TabIndex = 15;
            // 
            // lbDayPassword
            // 
            this.lbDayPassword.AutoSize = true;
            this.lbDayPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbDayPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbDayPassword.Location = new System.Drawing.Point(6, 16);
            this.lbDayPassword.Name = "lbDayPassword";
            this.lbDayPassword.Size = new System.Drawing.Size(56, 13);
            this.lbDayPassword.TabIndex = 14;
            this.lbDayPassword.Text = "Password:";
            // 
            // btHardwareReset
            // 
            this.btHardwareReset.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btHardwareReset.Location = new System.Drawing.Point(255, 57);
            this.btHardwareReset.Name = "btHardwareReset";
            this.btHardwareReset.Size = new System.Drawing.Size(120, 37);
            this.btHardwareReset.TabIndex = 23;
            this.btHardwareReset.Text = "Restart BMS Firmware";
            this.btHardwareReset.UseVisualStyleBackColor = true;
            this.btHardwareReset.Click += new System.EventHandler(this.btHardwareReset_Click);
            // 
            // btGotoTransportMode
            // 
            this.btGotoTransportMode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btGotoTransportMode.Location = new System.Drawing.Point(129, 100);
            this.btGotoTransportMode.Name = "btGotoTransportMode";
            this.btGotoTransportMode.Size = new System.Drawing.Size(120, 36);
            this.btGotoTransportMode.TabIndex = 22;
            this.btGotoTransportMode.Text = "To Transport Mode";
            this.btGotoTransportMode.UseVisualStyleBackColor = true;
            this.btGotoTransportMode.Click += new System.EventHandler(this.btGotoTransportMode_Click);
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btClose.Location = new System.Drawing.Point(344, 151);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 36);
            this.btClose.TabIndex = 21;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btTestChargeControl
            // 
            this.btTestChargeControl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btTestChargeControl.Location = new System.Drawing.Point(129, 58);
            this.btTestChargeControl.Name = "btTestChargeControl";
            this.btTestChargeControl.Size = new System.Drawing.Size(120, 36);
            this.btTestChargeControl.TabIndex = 20;
            this.btTestChargeControl.Text = "Disable Charge Control";
            this.btTestChargeControl.UseVisualStyleBackColor = true;
            this.btTestChargeControl.Click += new System.EventHandler(this.btTestChargeControl_Click);
            // 
            // btSetTime
            // 
            this.btSetTime.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btSetTime.Location = new System.Drawing.Point(3, 100);
            this.btSetTime.Name = "btSetTime";
            this.btSetTime.Size = new System.Drawing.Size(120, 36);
            this.btSetTime.TabIndex = 19;
            this.btSetTime.Text = "Update BMS Time (UTC)";
            this.btSetTime.UseVisualStyleBackColor = true;
            this.btSetTime.Click += new System.EventHandler(this.btSetTime_Click);
            // 
            // btEraseLog
            // 
            this.btEraseLog.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btEraseLog.Location = new System.Drawing.Point(3, 58);
            this.btEraseLog.Name = "btEraseLog";
            this.btEraseLog.Size = new System.Drawing.Size(120, 36);
            this.btEraseLog.TabIndex = 18;
            this.btEraseLog.Text = "Erase Event Log";
            this.btEraseLog.UseVisualStyleBackColor = true;
            this.btEraseLog.Click += new System.EventHandler(this.btEraseLog_Click);
            // 
            // btBrowse
            // 
            this.btBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btBrowse.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btBrowse.Location = new System.Drawing.Point(393, 30);
            this.btBrowse.Name = "btBrowse";
            this.btBrowse.Size = new System.Drawing.Size(26, 23);
            this.btBrowse.TabIndex = 17;
            this.btBrowse.Text = "...";
            this.btBrowse.UseVisualStyleBackColor = true;
            this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
            // 
            // txtSavePath
            // 
            this.txtSavePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSavePath.Location = new System.Drawing.Point(3, 32);
            this.txtSavePath.Name = "txtSavePath";
            this.txtSavePath.ReadOnly = true;
            this.txtSavePath.Size = new System.Drawing.Size(384, 20);
            this.txtSavePath.TabIndex = 16;
            // 
            // EventLogReaderPanelUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbStartArguments);
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.gbDayPassword);
            this.Controls.Add(this.btHardwareReset);
            this.Controls.Add(this.btGotoTransportMode);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btTestChargeControl);
            this.Controls.Add(this.btSetTime);
            this.Controls.Add(this.btEraseLog);
            this.Controls.Add(this.btBrowse);
            this.Controls.Add(this.txtSavePath);
            this.Name = "EventLogReaderPanelUI";
            this.Size = new System.Drawing.Size(422, 190);
            this.gbDayPassword.ResumeLayout(false);
            this.gbDayPassword.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox cbStartArguments;
        private System.Windows.Forms.Button btStart;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.GroupBox gbDayPassword;
        private System.Windows.Forms.TextBox txtDayPassword;
        private System.Windows.Forms.Label lbDayPassword;
        private System.Windows.Forms.Button btHardwareReset;
        private System.Windows.Forms.Button btGotoTransportMode;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.Button btTestChargeControl;
        private System.Windows.Forms.Button btSetTime;
        private System.Windows.Forms.Button btEraseLog;
        private System.Windows.Forms.Button btBrowse;
        private System.Windows.Forms.TextBox txtSavePath;
    }
}
