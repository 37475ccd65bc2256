using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.Writers;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;

namespace DalteVo.Firmware.LibUpdate.UI
{
    partial class UpdateSelectionUI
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
            // Disposing components also disposes the updateInfo timer, which was created with
            // this.components as its container.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateSelectionUI));
            this.btUpdate = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.gbFirmwareInformation = new System.Windows.Forms.GroupBox();
            this.txtSequenceNumber = new System.Windows.Forms.TextBox();
            this.lbSequenceNr = new System.Windows.Forms.Label();
            this.txtSignTime = new System.Windows.Forms.TextBox();
            this.lbSignTime = new System.Windows.Forms.Label();
            this.txtProductionDate = new System.Windows.Forms.TextBox();
            this.lbProductionDate = new System.Windows.Forms.Label();
            this.txtBootloaderVersion = new System.Windows.Forms.TextBox();
            this.lbBootloaderVersion = new System.Windows.Forms.Label();
            this.txtFlashPages = new System.Windows.Forms.TextBox();
            this.txtFlashSize = new System.Windows.Forms.TextBox();
            this.lbFlashPages = new System.Windows.Forms.Label();
            this.lbFlashSize = new System.Windows.Forms.Label();
            this.txtEepromPages = new System.Windows.Forms.TextBox();
            this.txtEepromSize = new System.Windows.Forms.TextBox();
            this.lbEepromPages = new System.Windows.Forms.Label();
            this.lbEepromSize = new System.Windows.Forms.Label();
            this.txtApplicationPages = new System.Windows.Forms.TextBox();
            this.txtApplicationSize = new System.Windows.Forms.TextBox();
            this.txtHardwareRevision = new System.Windows.Forms.TextBox();
            this.txtFirmwareVersion = new System.Windows.Forms.TextBox();
            this.txtProductID = new System.Windows.Forms.TextBox();
            this.txtVendorID = new System.Windows.Forms.TextBox();
            this.lbApplicationPages = new System.Windows.Forms.Label();
            this.lbApplicationSize = new System.Windows.Forms.Label();
            this.lbHardwareRevision = new System.Windows.Forms.Label();
            this.lbFirmwareVersion = new System.Windows.Forms.Label();
            this.lbProductID = new System.Windows.Forms.Label();
            this.lbVendorID = new System.Windows.Forms.Label();
            this.lbAvailableFirmwareFiles = new System.Windows.Forms.Label();
            this.cbFirmwareFiles = new System.Windows.Forms.ComboBox();
            this.btDownloadFirmware = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.updateInfo = new System.Windows.Forms.Timer(this.components);
            this.btGotoApplication = new System.Windows.Forms.Button();
            this.btReboot = new System.Windows.Forms.Button();
            this.lbShowFlags = new System.Windows.Forms.Label();
            this.cbShowInvalidVersions = new System.Windows.Forms.CheckBox();
            this.btReadConfig = new System.Windows.Forms.Button();
            this.gbAuthInterface = new System.Windows.Forms.GroupBox();
            this.btWriteSecret = new System.Windows.Forms.Button();
            this.btKeyExchange = new System.Windows.Forms.Button();
            this.btLock = new System.Windows.Forms.Button();
            this.btUnlock = new System.Windows.Forms.Button();
            this.btAuthenticate = new System.Windows.Forms.Button();
            this.btReadEcDsaSignature = new System.Windows.Forms.Button();
            this.btReadHmacSignature = new System.Windows.Forms.Button();
            this.gbFirmwareInformation.SuspendLayout();
            this.gbAuthInterface.SuspendLayout();
            this.SuspendLayout();
            // 
            // btUpdate
            // 
            this.btUpdate.Enabled = false;
            this.btUpdate.Location = new System.Drawing.Point(337, 248);
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.Size = new System.Drawing.Size(75, 23);
            this.btUpdate.TabIndex = 0;
            this.btUpdate.Text = "Update";
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            // 
            // btClose
            // 
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Location = new System.Drawing.Point(256, 248);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 23);
            this.btClose.TabIndex = 1;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // gbFirmwareInformation
            // 
            this.gbFirmwareInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbFirmwareInformation.Controls.Add(this.txtSequenceNumber);
            this.gbFirmwareInformation.Controls.Add(this.lbSequenceNr);
            this.gbFirmwareInformation.Controls.Add(this.txtSignTime);
            this.gbFirmwareInformation.Controls.Add(this.lbSignTime);
            this.gbFirmwareInformation.Controls.Add(this.txtProductionDate);
            this.gbFirmwareInformation.Controls.Add(this.lbProductionDate);
            this.gbFirmwareInformation.Controls.Add(this.txtBootloaderVersion);
            this.gbFirmwareInformation.Controls.Add(this.lbBootloaderVersion);
            this.gbFirmwareInformation.Controls.Add(this.txtFlashPages);
            this.gbFirmwareInformation.Controls.Add(this.txtFlashSize);
            this.gbFirmwareInformation.Controls.Add(this.lbFlashPages);
            this.gbFirmwareInformation.Controls.Add(this.lbFlashSize);
            this.gbFirmwareInformation.Controls.Add(this.txtEepromPages);
            this.gbFirmwareInformation.Controls.Add(this.txtEepromSize);
            this.gbFirmwareInformation.Controls.Add(this.lbEepromPages);
            this.gbFirmwareInformation.Controls.Add(this.lbEepromSize);
            this.gbFirmwareInformation.Controls.Add(this.txtApplicationPages);
            this.gbFirmwareInformation.Controls.Add(this.txtApplicationSize);
            this.gbFirmwareInformation.Controls.Add(this.txtHardwareRevision);
            this.gbFirmwareInformation.Controls.Add(this.txtFirmwareVersion);
            this.gbFirmwareInformation.Controls.Add(this.txtProductID);
            this.gbFirmwareInformation.Controls.Add(this.txtVendorID);
            this.gbFirmwareInformation.Controls.Add(this.lbApplicationPages);
            this.gbFirmwareInformation.Controls.Add(this.lbApplicationSize);
            this.gbFirmwareInformation.Controls.Add(this.lbHardwareRevision);
            this.gbFirmwareInformation.Controls.Add(this.lbFirmwareVersion);
            this.gbFirmwareInformation.Controls.Add(this.lbProductID);
            this.gbFirmwareInformation.Controls.Add(this.lbVendorID);
            this.gbFirmwareInformation.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbFirmwareInformation.Location = new System.Drawing.Point(12, 12);
            this.gbFirmwareInformation.Name = "gbFirmwareInformation";
            this.gbFirmwareInformation.Size = new System.Drawing.Size(400, 203);
            this.gbFirmwareInformation.TabIndex = 2;
            this.gbFirmwareInformation.TabStop = false;
            this.gbFirmwareInformation.Text = "Firmware Information";
            // 
            // txtSequenceNumber
            // 
            this.txtSequenceNumber.Location = new System.Drawing.Point(317, 175);
            this.txtSequenceNumber.Name = "txtSequenceNumber";
            this.txtSequenceNumber.ReadOnly = true;
            this.txtSequenceNumber.Size = new System.Drawing.Size(77, 20);
            this.txtSequenceNumber.TabIndex = 29;
            this.txtSequenceNumber.Text = "---";
            // 
            // lbSequenceNr
            // 
            this.lbSequenceNr.AutoSize = true;
            this.lbSequenceNr.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbSequenceNr.Location = new System.Drawing.Point(238, 178);
            this.lbSequenceNr.Name = "lbSequenceNr";
            this.lbSequenceNr.Size = new System.Drawing.Size(73, 13);
            this.lbSequenceNr.TabIndex = 28;
            this.lbSequenceNr.Text = "Sequence Nr.";
            // 
            // txtSignTime
            // 
            this.txtSignTime.Location = new System.Drawing.Point(112, 175);
            this.txtSignTime.Name = "txtSignTime";
            this.txtSignTime.ReadOnly = true;
            this.txtSignTime.Size = new System.Drawing.Size(106, 20);
            this.txtSignTime.TabIndex = 27;
            this.txtSignTime.Text = "---";
            // 
            // lbSignTime
            // 
            this.lbSignTime.AutoSize = true;
            this.lbSignTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbSignTime.Location = new System.Drawing.Point(52, 178);
            this.lbSignTime.Name = "lbSignTime";
            this.lbSignTime.Size = new System.Drawing.Size(54, 13);
            this.lbSignTime.TabIndex = 26;
            this.lbSignTime.Text = "Sign Time";
            // 
            // txtProductionDate
            // 
            this.txtProductionDate.Location = new System.Drawing.Point(112, 149);
            this.txtProductionDate.Name = "txtProductionDate";
            this.txtProductionDate.ReadOnly = true;
            this.txtProductionDate.Size = new System.Drawing.Size(106, 20);
            this.txtProductionDate.TabIndex = 25;
            this.txtProductionDate.Text = "---";
            // 
            // lbProductionDate
            // 
            this.lbProductionDate.AutoSize = true;
            this.lbProductionDate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbProductionDate.Location = new System.Drawing.Point(22, 152);
            this.lbProductionDate.Name = "lbProductionDate";
            this.lbProductionDate.Size = new System.Drawing.Size(84, 13);
            this.lbProductionDate.TabIndex = 24;
            this.lbProductionDate.Text = "Production Date";
            // 
            // txtBootloaderVersion
            // 
            this.txtBootloaderVersion.Location = new System.Drawing.Point(113, 97);
            this.txtBootloaderVersion.Name = "txtBootloaderVersion";
            this.txtBootloaderVersion.ReadOnly = true;
            this.txtBootloaderVersion.Size = new System.Drawing.Size(105, 20);
            this.txtBootloaderVersion.TabIndex = 23;
            this.txtBootloaderVersion.Text = "---";
            // 
            // lbBootloaderVersion
            // 
            this.lbBootloaderVersion.AutoSize = true;
            this.lbBootloaderVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbBootloaderVersion.Location = new System.Drawing.Point(11, 100);
            this.lbBootloaderVersion.Name = "lbBootloaderVersion";
            this.lbBootloaderVersion.Size = new System.Drawing.Size(96, 13);
            this.lbBootloaderVersion.TabIndex = 22;
            this.lbBootloaderVersion.Text = "Bootloader Version";
            // 
            // txtFlashPages
            // 
            this.txtFlashPages.Location = new System.Drawing.Point(317, 45);
            this.txtFlashPages.Name = "txtFlashPages";
            this.txtFlashPages.ReadOnly = true;
            this.txtFlashPages.Size = new System.Drawing.Size(77, 20);
            this.txtFlashPages.TabIndex = 21;
            this.txtFlashPages.Text = "---";
            // 
            // txtFlashSize
            // 
            this.txtFlashSize.Location = new System.Drawing.Point(317, 19);
            this.txtFlashSize.Name = "txtFlashSize";
            this.txtFlashSize.ReadOnly = true;
            this.txtFlashSize.Size = new System.Drawing.Size(77, 20);
            this.txtFlashSize.TabIndex = 20;
            this.txtFlashSize.Text = "---";
            // 
            // lbFlashPages
            // 
            this.lbFlashPages.AutoSize = true;
            this.lbFlashPages.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFlashPages.Location = new System.Drawing.Point(247, 48);
            this.lbFlashPages.Name = "lbFlashPages";
            this.lbFlashPages.Size = new System.Drawing.Size(64, 13);
            this.lbFlashPages.TabIndex = 19;
            this.lbFlashPages.Text = "Total Pages";
            // 
            // lbFlashSize
            // 
            this.lbFlashSize.AutoSize = true;
            this.lbFlashSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFlashSize.Location = new System.Drawing.Point(256, 22);
            this.lbFlashSize.Name = "lbFlashSize";
            this.lbFlashSize.Size = new System.Drawing.Size(55, 13);
            this.lbFlashSize.TabIndex = 18;
            this.lbFlashSize.Text = "Flash Size";
            // 
            // txtEepromPages
            // 
            this.txtEepromPages.Location = new System.Drawing.Point(317, 149);
            this.txtEepromPages.Name = "txtEepromPages";
            this.txtEepromPages.ReadOnly = true;
            this.txtEepromPages.Size = new System.Drawing.Size(77, 20);
            this.txtEepromPages.TabIndex = 17;
            this.txtEepromPages.Text = "---";
            // 
            // txtEepromSize
            // 
            this.txtEepromSize.Location = new System.Drawing.Point(317, 123);
            this.txtEepromSize.Name = "txtEepromSize";
            this.txtEepromSize.ReadOnly = true;
            this.txtEepromSize.Size = new System.Drawing.Size(77, 20);
            this.txtEepromSize.TabIndex = 16;
            this.txtEepromSize.Text = "---";
            // 
            // lbEepromPages
            // 
            this.lbEepromPages.AutoSize = true;
            this.lbEepromPages.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbEepromPages.Location = new System.Drawing.Point(225, 152);
            this.lbEepromPages.Name = "lbEepromPages";
            this.lbEepromPages.Size = new System.Drawing.Size(86, 13);
            this.lbEepromPages.TabIndex = 15;
            this.lbEepromPages.Text = "EEPROM Pages";
            // 
            // lbEepromSize
            // 
            this.lbEepromSize.AutoSize = true;
            this.lbEepromSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbEepromSize.Location = new System.Drawing.Point(235, 126);
            this.lbEepromSize.Name = "lbEepromSize";
            this.lbEepromSize.Size = new System.Drawing.Size(76, 13);
            this.lbEepromSize.TabIndex = 14;
            this.lbEepromSize.Text = "EEPROM Size";
            // 
            // txtApplicationPages
            // 
            this.txtApplicationPages.Location = new System.Drawing.Point(317, 97);
            this.txtApplicationPages.Name = "txtApplicationPages";
            this.txtApplicationPages.ReadOnly = true;
            this.txtApplicationPages.Size = new System.Drawing.Size(77, 20);
            this.txtApplicationPages.TabIndex = 13;
            this.txtApplicationPages.Text = "---";
            // 
            // txtApplicationSize
            // 
            this.txtApplicationSize.Location = new System.Drawing.Point(317, 71);
            this.txtApplicationSize.Name = "txtApplicationSize";
            this.txtApplicationSize.ReadOnly = true;
            this.txtApplicationSize.Size = new System.Drawing.Size(77, 20);
            this.txtApplicationSize.TabIndex = 12;
            this.txtApplicationSize.Text = "---";
            // 
            // txtHardwareRevision
            // 
            this.txtHardwareRevision.Location = new System.Drawing.Point(113, 71);
            this.txtHardwareRevision.Name = "txtHardwareRevision";
            this.txtHardwareRevision.ReadOnly = true;
            this.txtHardwareRevision.Size = new System.Drawing.Size(105, 20);
            this.txtHardwareRevision.TabIndex = 10;
            this.txtHardwareRevision.Text = "---";
            // 
            // txtFirmwareVersion
            // 
            this.txtFirmwareVersion.Location = new System.Drawing.Point(112, 123);
            this.txtFirmwareVersion.Name = "txtFirmwareVersion";
            this.txtFirmwareVersion.ReadOnly = true;
            this.txtFirmwareVersion.Size = new System.Drawing.Size(106, 20);
            this.txtFirmwareVersion.TabIndex = 9;
            this.txtFirmwareVersion.Text = "---";
            // 
            // txtProductID
            // 
            this.txtProductID.Location = new System.Drawing.Point(113, 45);
            this.txtProductID.Name = "txtProductID";
            this.txtProductID.ReadOnly = true;
            this.txtProductID.Size = new System.Drawing.Size(105, 20);
            this.txtProductID.TabIndex = 8;
            this.txtProductID.Text = "---";
            // 
            // txtVendorID
            // 
            this.txtVendorID.Location = new System.Drawing.Point(113, 19);
            this.txtVendorID.Name = "txtVendorID";
            this.txtVendorID.ReadOnly = true;
            this.txtVendorID.Size = new System.Drawing.Size(105, 20);
            this.txtVendorID.TabIndex = 7;
            this.txtVendorID.Text = "---";
            // 
            // lbApplicationPages
            // 
            this.lbApplicationPages.AutoSize = true;
            this.lbApplicationPages.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbApplicationPages.Location = new System.Drawing.Point(219, 100);
            this.lbApplicationPages.Name = "lbApplicationPages";
            this.lbApplicationPages.Size = new System.Drawing.Size(92, 13);
            this.lbApplicationPages.TabIndex = 6;
            this.lbApplicationPages.Text = "Application Pages";
            // 
            // lbApplicationSize
            // 
            this.lbApplicationSize.AutoSize = true;
            this.lbApplicationSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbApplicationSize.Location = new System.Drawing.Point(229, 74);
            this.lbApplicationSize.Name = "lbApplicationSize";
            this.lbApplicationSize.Size = new System.Drawing.Size(82, 13);
            this.lbApplicationSize.TabIndex = 5;
            this.lbApplicationSize.Text = "Application Size";
            // 
            // lbHardwareRevision
            // 
            this.lbHardwareRevision.AutoSize = true;
            this.lbHardwareRevision.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbHardwareRevision.Location = new System.Drawing.Point(10, 74);
            this.lbHardwareRevision.Name = "lbHardwareRevision";
            this.lbHardwareRevision.Size = new System.Drawing.Size(97, 13);
            this.lbHardwareRevision.TabIndex = 3;
            this.lbHardwareRevision.Text = "Hardware Revision";
            // 
            // lbFirmwareVersion
            // 
            this.lbFirmwareVersion.AutoSize = true;
            this.lbFirmwareVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFirmwareVersion.Location = new System.Drawing.Point(19, 126);
            this.lbFirmwareVersion.Name = "lbFirmwareVersion";
            this.lbFirmwareVersion.Size = new System.Drawing.Size(87, 13);
            this.lbFirmwareVersion.TabIndex = 2;
            this.lbFirmwareVersion.Text = "Firmware Version";
            // 
            // lbProductID
            // 
            this.lbProductID.AutoSize = true;
            this.lbProductID.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbProductID.Location = new System.Drawing.Point(49, 48);
            this.lbProductID.Name = "lbProductID";
            this.lbProductID.Size = new System.Drawing.Size(58, 13);
            this.lbProductID.TabIndex = 1;
            this.lbProductID.Text = "Product ID";
            // 
            // lbVendorID
            // 
            this.lbVendorID.AutoSize = true;
            this.lbVendorID.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbVendorID.Location = new System.Drawing.Point(52, 22);
            this.lbVendorID.Name = "lbVendorID";
            this.lbVendorID.Size = new System.Drawing.Size(55, 13);
            this.lbVendorID.TabIndex = 0;
            this.lbVendorID.Text = "Vendor ID";
            // 
            // lbAvailableFirmwareFiles
            // 
            this.lbAvailableFirmwareFiles.AutoSize = true;
            this.lbAvailableFirmwareFiles.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbAvailableFirmwareFiles.Location = new System.Drawing.Point(18, 224);
            this.lbAvailableFirmwareFiles.Name = "lbAvailableFirmwareFiles";
            this.lbAvailableFirmwareFiles.Size = new System.Drawing.Size(95, 13);
            this.lbAvailableFirmwareFiles.TabIndex = 3;
            this.lbAvailableFirmwareFiles.Text = "Available Firmware";
            // 
            // cbFirmwareFiles
            // 
            this.cbFirmwareFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFirmwareFiles.FormattingEnabled = true;
            this.cbFirmwareFiles.Location = new System.Drawing.Point(119, 221);
            this.cbFirmwareFiles.Name = "cbFirmwareFiles";
            this.cbFirmwareFiles.Size = new System.Drawing.Size(293, 21);
            this.cbFirmwareFiles.TabIndex = 4;
            // 
            // btDownloadFirmware
            // 
            this.btDownloadFirmware.Location = new System.Drawing.Point(12, 308);
            this.btDownloadFirmware.Name = "btDownloadFirmware";
            this.btDownloadFirmware.Size = new System.Drawing.Size(75, 23);
            this.btDownloadFirmware.TabIndex = 5;
            this.btDownloadFirmware.Text = "Download";
            this.btDownloadFirmware.UseVisualStyleBackColor = true;
            this.btDownloadFirmware.Click += new System.EventHandler(this.btDownloadFirmware_Click);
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
            // btGotoApplication
            // 
            this.btGotoApplication.Location = new System.Drawing.Point(12, 279);
            this.btGotoApplication.Name = "btGotoApplication";
            this.btGotoApplication.Size = new System.Drawing.Size(75, 23);
            this.btGotoApplication.TabIndex = 7;
            this.btGotoApplication.Text = "-> App";
            this.btGotoApplication.UseVisualStyleBackColor = true;
            this.btGotoApplication.Click += new System.EventHandler(this.btGotoApplication_Click);
            // 
            // btReboot
            // 
            this.btReboot.Location = new System.Drawing.Point(93, 279);
            this.btReboot.Name = "btReboot";
            this.btReboot.Size = new System.Drawing.Size(75, 23);
            this.btReboot.TabIndex = 8;
            this.btReboot.Text = "-> Bld";
            this.btReboot.UseVisualStyleBackColor = true;
            this.btReboot.Click += new System.EventHandler(this.btReboot_Click);
            // 
            // lbShowFlags
            // 
            this.lbShowFlags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbShowFlags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbShowFlags.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbShowFlags.Location = new System.Drawing.Point(174, 277);
            this.lbShowFlags.Name = "lbShowFlags";
            this.lbShowFlags.Size = new System.Drawing.Size(238, 209);
            this.lbShowFlags.TabIndex = 9;
            // 
            // cbShowInvalidVersions
            // 
            this.cbShowInvalidVersions.AutoSize = true;
            this.cbShowInvalidVersions.Location = new System.Drawing.Point(12, 252);
            this.cbShowInvalidVersions.Name = "cbShowInvalidVersions";
            this.cbShowInvalidVersions.Size = new System.Drawing.Size(128, 17);
            this.cbShowInvalidVersions.TabIndex = 10;
            this.cbShowInvalidVersions.Text = "Show invalid versions";
            this.cbShowInvalidVersions.UseVisualStyleBackColor = true;
            this.cbShowInvalidVersions.CheckedChanged += new System.EventHandler(this.cbShowInvalidVersions_CheckedChanged);
            // 
            // btReadConfig
            // 
            this.btReadConfig.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btReadConfig.Location = new System.Drawing.Point(3, 19);
            this.btReadConfig.Name = "btReadConfig";
            this.btReadConfig.Size = new System.Drawing.Size(76, 23);
            this.btReadConfig.TabIndex = 11;
            this.btReadConfig.Text = "Read Config";
            this.btReadConfig.UseVisualStyleBackColor = true;
            this.btReadConfig.Click += new System.EventHandler(this.btReadConfig_Click);
            // 
            // gbAuthInterface
            // 
            this.gbAuthInterface.Controls.Add(this.btWriteSecret);
            this.gbAuthInterface.Controls.Add(this.btKeyExchange);
            this.gbAuthInterface.Controls.Add(this.btLock);
            this.gbAuthInterface.Controls.Add(this.btUnlock);
            this.gbAuthInterface.Controls.Add(this.btAuthenticate);
            this.gbAuthInterface.Controls.Add(this.btReadEcDsaSignature);
            this.gbAuthInterface.Controls.Add(this.btReadHmacSignature);
            this.gbAuthInterface.Controls.Add(this.btReadConfig);
            this.gbAuthInterface.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbAuthInterface.Location = new System.Drawing.Point(12, 334);
            this.gbAuthInterface.Name = "gbAuthInterface";
            this.gbAuthInterface.Size = new System.Drawing.Size(156, 152);
            this.gbAuthInterface.TabIndex = 12;
            this.gbAuthInterface.TabStop = false;
            this.gbAuthInterface.Text = "Authentication";
            // 
            // btWriteSecret
            // 
            this.btWriteSecret.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btWriteSecret.Location = new System.Drawing.Point(78, 116);
            this.btWriteSecret.Name = "btWriteSecret";
            this.btWriteSecret.Size = new System.Drawing.Size(76, 36);
            this.btWriteSecret.TabIndex = 18;
            this.btWriteSecret.Text = "Write Secret";
            this.btWriteSecret.UseVisualStyleBackColor = true;
            this.btWriteSecret.Click += new System.EventHandler(this.btWriteSecret_Click);
            // 
            // btKeyExchange
            // 
            this.btKeyExchange.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btKeyExchange.Location = new System.Drawing.Point(3, 116);
            this.btKeyExchange.Name = "btKeyExchange";
            this.btKeyExchange.Size = new System.Drawing.Size(76, 36);
            this.btKeyExchange.TabIndex = 17;
            this.btKeyExchange.Text = "Key Exchange";
            this.btKeyExchange.UseVisualStyleBackColor = true;
            this.btKeyExchange.Click += new System.EventHandler(this.btKeyExchange_Click);
            // 
            // btLock
            // 
            this.btLock.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btLock.Location = new System.Drawing.Point(78, 88);
            this.btLock.Name = "btLock";
            this.btLock.Size = new System.Drawing.Size(76, 22);
            this.btLock.TabIndex = 16;
            this.btLock.Text = "Lock";
            this.btLock.UseVisualStyleBackColor = true;
            this.btLock.Click += new System.EventHandler(this.btLock_Click);
            // 
            // btUnlock
            // 
            this.btUnlock.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btUnlock.Location = new System.Drawing.Point(3, 88);
            this.btUnlock.Name = "btUnlock";
            this.btUnlock.Size = new System.Drawing.Size(76, 22);
            this.btUnlock.TabIndex = 15;
            this.btUnlock.Text = "Unlock";
            this.btUnlock.UseVisualStyleBackColor = true;
            this.btUnlock.Click += new System.EventHandler(this.btUnlock_Click);
            // 
            // btAuthenticate
            // 
            this.btAuthenticate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btAuthenticate.Location = new System.Drawing.Point(78, 48);
            this.btAuthenticate.Name = "btAuthenticate";
            this.btAuthenticate.Size = new System.Drawing.Size(76, 34);
            this.btAuthenticate.TabIndex = 14;
            this.btAuthenticate.Text = "Authenticate";
            this.btAuthenticate.UseVisualStyleBackColor = true;
            this.btAuthenticate.Click += new System.EventHandler(this.btAuthenticate_Click);
            // 
            // btReadEcDsaSignature
            // 
            this.btReadEcDsaSignature.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btReadEcDsaSignature.Location = new System.Drawing.Point(3, 48);
            this.btReadEcDsaSignature.Name = "btReadEcDsaSignature";
            this.btReadEcDsaSignature.Size = new System.Drawing.Size(76, 34);
            this.btReadEcDsaSignature.TabIndex = 13;
            this.btReadEcDsaSignature.Text = "Read ECDSA";
            this.btReadEcDsaSignature.UseVisualStyleBackColor = true;
            this.btReadEcDsaSignature.Click += new System.EventHandler(this.btReadEcDsaSignature_Click);
            // 
            // btReadHmacSignature
            // 
            this.btReadHmacSignature.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btReadHmacSignature.Location = new System.Drawing.Point(78, 19);
            this.btReadHmacSignature.Name = "btReadHmacSignature";
            this.btReadHmacSignature.Size = new System.Drawing.Size(76, 23);
            this.btReadHmacSignature.TabIndex = 12;
            this.btReadHmacSignature.Text = "Read HMAC";
            this.btReadHmacSignature.UseVisualStyleBackColor = true;
            this.btReadHmacSignature.Click += new System.EventHandler(this.btReadHmacSignature_Click);
            // 
            // UpdateSelectionUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(424, 495);
            this.Controls.Add(this.gbAuthInterface);
            this.Controls.Add(this.cbShowInvalidVersions);
            this.Controls.Add(this.lbShowFlags);
            this.Controls.Add(this.btReboot);
            this.Controls.Add(this.btGotoApplication);
            this.Controls.Add(this.btDownloadFirmware);
            this.Controls.Add(this.cbFirmwareFiles);
            this.Controls.Add(this.lbAvailableFirmwareFiles);
            this.Controls.Add(this.gbFirmwareInformation);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btUpdate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateSelectionUI";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update Firmware";
            this.gbFirmwareInformation.ResumeLayout(false);
            this.gbFirmwareInformation.PerformLayout();
            this.gbAuthInterface.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Starts disabled; only a firmware-information refresh enables it, once a file is listed,
        /// the device is authenticated and it is not locked.
        /// </summary>
        private System.Windows.Forms.Button btUpdate;
        /// <summary>
        /// This is the form's CancelButton, so Escape closes the dialog. UpdateUI(false) disables
        /// it during a transfer.
        /// </summary>
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.GroupBox gbFirmwareInformation;
        private System.Windows.Forms.Label lbApplicationPages;
        private System.Windows.Forms.Label lbApplicationSize;
        private System.Windows.Forms.Label lbHardwareRevision;
        private System.Windows.Forms.Label lbFirmwareVersion;
        private System.Windows.Forms.Label lbProductID;
        private System.Windows.Forms.Label lbVendorID;
        private System.Windows.Forms.TextBox txtApplicationPages;
        private System.Windows.Forms.TextBox txtApplicationSize;
        private System.Windows.Forms.TextBox txtHardwareRevision;
        private System.Windows.Forms.TextBox txtFirmwareVersion;
        private System.Windows.Forms.TextBox txtProductID;
        private System.Windows.Forms.TextBox txtVendorID;
        private System.Windows.Forms.Label lbAvailableFirmwareFiles;
        private System.Windows.Forms.ComboBox cbFirmwareFiles;
        private System.Windows.Forms.Button btDownloadFirmware;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        /// <summary>
        /// Polls every 2000 ms, but the designer leaves it off. It runs only after UpdateUI(true),
        /// which is called when a transfer has finished.
        /// </summary>
        private System.Windows.Forms.Timer updateInfo;
        private System.Windows.Forms.Button btGotoApplication;
        private System.Windows.Forms.TextBox txtEepromPages;
        private System.Windows.Forms.TextBox txtEepromSize;
        private System.Windows.Forms.Label lbEepromPages;
        private System.Windows.Forms.Label lbEepromSize;
        private System.Windows.Forms.TextBox txtFlashPages;
        private System.Windows.Forms.TextBox txtFlashSize;
        private System.Windows.Forms.Label lbFlashPages;
        private System.Windows.Forms.Label lbFlashSize;
        private System.Windows.Forms.Button btReboot;
        /// <summary>
        /// Anchored on all four sides, so the flag list grows with the form.
        /// </summary>
        private System.Windows.Forms.Label lbShowFlags;
        private System.Windows.Forms.TextBox txtBootloaderVersion;
        private System.Windows.Forms.Label lbBootloaderVersion;
        private System.Windows.Forms.TextBox txtProductionDate;
        private System.Windows.Forms.Label lbProductionDate;
        private System.Windows.Forms.CheckBox cbShowInvalidVersions;
        private System.Windows.Forms.Button btReadConfig;
        private System.Windows.Forms.GroupBox gbAuthInterface;
        private System.Windows.Forms.Button btLock;
        private System.Windows.Forms.Button btUnlock;
        private System.Windows.Forms.Button btAuthenticate;
        private System.Windows.Forms.Button btReadEcDsaSignature;
        private System.Windows.Forms.Button btReadHmacSignature;
        private System.Windows.Forms.Button btWriteSecret;
        private System.Windows.Forms.Button btKeyExchange;
        private System.Windows.Forms.TextBox txtSignTime;
        private System.Windows.Forms.Label lbSignTime;
        private System.Windows.Forms.TextBox txtSequenceNumber;
        private System.Windows.Forms.Label lbSequenceNr;
    }
}
