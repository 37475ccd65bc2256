namespace BelnoRo.BMS.FirmwareUpdateLibrary.UI
{
    partial class UpdateSelectionPanelUI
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
            this.components = new System.ComponentModel.Container();
            this.btWriteAuthentication = new System.Windows.Forms.Button();
            this.btDownloadFirmware = new System.Windows.Forms.Button();
            this.cbFirmwareFiles = new System.Windows.Forms.ComboBox();
            this.lbAvailableFirmwareFiles = new System.Windows.Forms.Label();
            this.gbFirmwareInformation = new System.Windows.Forms.GroupBox();
            this.txtPages = new System.Windows.Forms.TextBox();
            this.txtFlashSize = new System.Windows.Forms.TextBox();
            this.txtHardwareRevision = new System.Windows.Forms.TextBox();
            this.txtFirmwareVersion = new System.Windows.Forms.TextBox();
            this.txtProductID = new System.Windows.Forms.TextBox();
            this.txtVendorID = new System.Windows.Forms.TextBox();
            this.lbPages = new System.Windows.Forms.Label();
            this.lbFlashSize = new System.Windows.Forms.Label();
            this.lbHardwareRevision = new System.Windows.Forms.Label();
            this.lbFirmwareVersion = new System.Windows.Forms.Label();
            this.lbProductID = new System.Windows.Forms.Label();
            this.lbVendorID = new System.Windows.Forms.Label();
            this.btClose = new System.Windows.Forms.Button();
            this.btUpdate = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.updateInfo = new System.Windows.Forms.Timer(this.components);
            this.gbFirmwareInformation.SuspendLayout();
            this.SuspendLayout();
            // 
            // btWriteAuthentication
            // 
            this.btWriteAuthentication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btWriteAuthentication.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btWriteAuthentication.Location = new System.Drawing.Point(89, 142);
            this.btWriteAuthentication.Name = "btWriteAuthentication";
            this.btWriteAuthentication.Size = new System.Drawing.Size(75, 23);
            this.btWriteAuthentication.TabIndex = 13;
            this.btWriteAuthentication.Text = "Authenticate";
            this.btWriteAuthentication.UseVisualStyleBackColor = true;
            this.btWriteAuthentication.Click += new System.EventHandler(this.btWriteAuthentication_Click);
            // 
            // btDownloadFirmware
            // 
            this.btDownloadFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btDownloadFirmware.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btDownloadFirmware.Location = new System.Drawing.Point(8, 142);
            this.btDownloadFirmware.Name = "btDownloadFirmware";
            this.btDownloadFirmware.Size = new System.Drawing.Size(75, 23);
            this.btDownloadFirmware.TabIndex = 12;
            this.btDownloadFirmware.Text = "Download";
            this.btDownloadFirmware.UseVisualStyleBackColor = true;
            this.btDownloadFirmware.Click += new System.EventHandler(this.btDownloadFirmware_Click);
            // 
            // cbFirmwareFiles
            // 
            this.cbFirmwareFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFirmwareFiles.FormattingEnabled = true;
            this.cbFirmwareFiles.Location = new System.Drawing.Point(104, 115);
            this.cbFirmwareFiles.Name = "cbFirmwareFiles";
            this.cbFirmwareFiles.Size = new System.Drawing.Size(404, 21);
            this.cbFirmwareFiles.TabIndex = 11;
            // 
            // lbAvailableFirmwareFiles
            // 
            this.lbAvailableFirmwareFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbAvailableFirmwareFiles.AutoSize = true;
            this.lbAvailableFirmwareFiles.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbAvailableFirmwareFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbAvailableFirmwareFiles.Location = new System.Drawing.Point(3, 118);
            this.lbAvailableFirmwareFiles.Name = "lbAvailableFirmwareFiles";
            this.lbAvailableFirmwareFiles.Size = new System.Drawing.Size(95, 13);
            this.lbAvailableFirmwareFiles.TabIndex = 10;
            this.lbAvailableFirmwareFiles.Text = "Available Firmware";
            // 
            // gbFirmwareInformation
            // 
            this.gbFirmwareInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbFirmwareInformation.Controls.Add(this.txtPages);
            this.gbFirmwareInformation.Controls.Add(this.txtFlashSize);
            this.gbFirmwareInformation.Controls.Add(this.txtHardwareRevision);
            this.gbFirmwareInformation.Controls.Add(this.txtFirmwareVersion);
            this.gbFirmwareInformation.Controls.Add(this.txtProductID);
            this.gbFirmwareInformation.Controls.Add(this.txtVendorID);
            this.gbFirmwareInformation.Controls.Add(this.lbPages);
            this.gbFirmwareInformation.Controls.Add(this.lbFlashSize);
            this.gbFirmwareInformation.Controls.Add(this.lbHardwareRevision);
            this.gbFirmwareInformation.Controls.Add(this.lbFirmwareVersion);
            this.gbFirmwareInformation.Controls.Add(this.lbProductID);
            this.gbFirmwareInformation.Controls.Add(this.lbVendorID);
            this.gbFirmwareInformation.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbFirmwareInformation.Location = new System.Drawing.Point(3, 3);
            this.gbFirmwareInformation.Name = "gbFirmwareInformation";
            this.gbFirmwareInformation.Size = new System.Drawing.Size(505, 102);
            this.gbFirmwareInformation.TabIndex = 9;
            this.gbFirmwareInformation.TabStop = false;
            this.gbFirmwareInformation.Text = "Firmware Information";
            // 
            // txtPages
            // 
            this.txtPages.Location = new System.Drawing.Point(360, 71);
            this.txtPages.Name = "txtPages";
            this.txtPages.ReadOnly = true;
            this.txtPages.Size = new System.Drawing.Size(100, 20);
            this.txtPages.TabIndex = 13;
            this.txtPages.Text = "---";
            this.txtPages.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtFlashSize
            // 
            this.txtFlashSize.Location = new System.Drawing.Point(360, 45);
            this.txtFlashSize.Name = "txtFlashSize";
            this.txtFlashSize.ReadOnly = true;
            this.txtFlashSize.Size = new System.Drawing.Size(100, 20);
            this.txtFlashSize.TabIndex = 12;
            this.txtFlashSize.Text = "---";
            this.txtFlashSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtHardwareRevision
            // 
            this.txtHardwareRevision.Location = new System.Drawing.Point(122, 71);
            this.txtHardwareRevision.Name = "txtHardwareRevision";
            this.txtHardwareRevision.ReadOnly = true;
            this.txtHardwareRevision.Size = new System.Drawing.Size(100, 20);
            this.txtHardwareRevision.TabIndex = 10;
            this.txtHardwareRevision.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtFirmwareVersion
            // 
            this.txtFirmwareVersion.Location = new System.Drawing.Point(360, 19);
            this.txtFirmwareVersion.Name = "txtFirmwareVersion";
            this.txtFirmwareVersion.ReadOnly = true;
            this.txtFirmwareVersion.Size = new System.Drawing.Size(100, 20);
            this.txtFirmwareVersion.TabIndex = 9;
            this.txtFirmwareVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtProductID
            // 
            this.txtProductID.Location = new System.Drawing.Point(122, 45);
            this.txtProductID.Name = "txtProductID";
            this.txtProductID.ReadOnly = true;
            this.txtProductID.Size = new System.Drawing.Size(100, 20);
            this.txtProductID.TabIndex = 8;
            this.txtProductID.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtVendorID
            // 
            this.txtVendorID.Location = new System.Drawing.Point(122, 19);
            this.txtVendorID.Name = "txtVendorID";
            this.txtVendorID.ReadOnly = true;
            this.txtVendorID.Size = new System.Drawing.Size(100, 20);
            this.txtVendorID.TabIndex = 7;
            this.txtVendorID.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbPages
            // 
            this.lbPages.AutoSize = true;
            this.lbPages.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbPages.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbPages.Location = new System.Drawing.Point(236, 74);
            this.lbPages.Name = "lbPages";
            this.lbPages.Size = new System.Drawing.Size(121, 13);
            this.lbPages.TabIndex = 6;
            this.lbPages.Text = "Application/Total Pages";
            // 
            // lbFlashSize
            // 
            this.lbFlashSize.AutoSize = true;
            this.lbFlashSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFlashSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbFlashSize.Location = new System.Drawing.Point(245, 48);
            this.lbFlashSize.Name = "lbFlashSize";
            this.lbFlashSize.Size = new System.Drawing.Size(112, 13);
            this.lbFlashSize.TabIndex = 5;
            this.lbFlashSize.Text = "Application/Flash Size";
            // 
            // lbHardwareRevision
            // 
            this.lbHardwareRevision.AutoSize = true;
            this.lbHardwareRevision.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbHardwareRevision.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbHardwareRevision.Location = new System.Drawing.Point(22, 74);
            this.lbHardwareRevision.Name = "lbHardwareRevision";
            this.lbHardwareRevision.Size = new System.Drawing.Size(97, 13);
            this.lbHardwareRevision.TabIndex = 3;
            this.lbHardwareRevision.Text = "Hardware Revision";
            // 
            // lbFirmwareVersion
            // 
            this.lbFirmwareVersion.AutoSize = true;
            this.lbFirmwareVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFirmwareVersion.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbFirmwareVersion.Location = new System.Drawing.Point(270, 22);
            this.lbFirmwareVersion.Name = "lbFirmwareVersion";
            this.lbFirmwareVersion.Size = new System.Drawing.Size(87, 13);
            this.lbFirmwareVersion.TabIndex = 2;
            this.lbFirmwareVersion.Text = "Firmware Version";
            // 
            // lbProductID
            // 
            this.lbProductID.AutoSize = true;
            this.lbProductID.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbProductID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbProductID.Location = new System.Drawing.Point(61, 48);
            this.lbProductID.Name = "lbProductID";
            this.lbProductID.Size = new System.Drawing.Size(58, 13);
            this.lbProductID.TabIndex = 1;
            this.lbProductID.Text = "Product ID";
            // 
            // lbVendorID
            // 
            this.lbVendorID.AutoSize = true;
            this.lbVendorID.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbVendorID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbVendorID.Location = new System.Drawing.Point(64, 22);
            this.lbVendorID.Name = "lbVendorID";
            this.lbVendorID.Size = new System.Drawing.Size(55, 13);
            this.lbVendorID.TabIndex = 0;
            this.lbVendorID.Text = "Vendor ID";
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btClose.Location = new System.Drawing.Point(352, 142);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 23);
            this.btClose.TabIndex = 8;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btUpdate
            // 
            this.btUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btUpdate.Enabled = false;
            this.btUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btUpdate.Location = new System.Drawing.Point(433, 142);
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.Size = new System.Drawing.Size(75, 23);
            this.btUpdate.TabIndex = 7;
            this.btUpdate.Text = "Update";
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "bin";
            this.saveFileDialog.Filter = ".bin file|*.bin";
            // 
            // updateInfo
            // 
            this.updateInfo.Interval = 2000;
            this.updateInfo.Tick += new System.EventHandler(this.updateInfo_Tick);
            // 
            // UpdateSelectionPanelUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btWriteAuthentication);
            this.Controls.Add(this.btDownloadFirmware);
            this.Controls.Add(this.cbFirmwareFiles);
            this.Controls.Add(this.lbAvailableFirmwareFiles);
            this.Controls.Add(this.gbFirmwareInformation);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btUpdate);
            this.Name = "UpdateSelectionPanelUI";
            this.Size = new System.Drawing.Size(511, 174);
            this.gbFirmwareInformation.ResumeLayout(false);
            this.gbFirmwareInformation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btWriteAuthentication;
        private System.Windows.Forms.Button btDownloadFirmware;
        private System.Windows.Forms.ComboBox cbFirmwareFiles;
        private System.Windows.Forms.Label lbAvailableFirmwareFiles;
        private System.Windows.Forms.GroupBox gbFirmwareInformation;
        private System.Windows.Forms.TextBox txtPages;
        private System.Windows.Forms.TextBox txtFlashSize;
        private System.Windows.Forms.TextBox txtHardwareRevision;
        private System.Windows.Forms.TextBox txtFirmwareVersion;
        private System.Windows.Forms.TextBox txtProductID;
        private System.Windows.Forms.TextBox txtVendorID;
        private System.Windows.Forms.Label lbPages;
        private System.Windows.Forms.Label lbFlashSize;
        private System.Windows.Forms.Label lbHardwareRevision;
        private System.Windows.Forms.Label lbFirmwareVersion;
        private System.Windows.Forms.Label lbProductID;
        private System.Windows.Forms.Label lbVendorID;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.Button btUpdate;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Timer updateInfo;
    }
}
