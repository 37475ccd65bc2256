using System.ComponentModel;

namespace BelnoRo.UI.Devices
{
    partial class DeviceInfoForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceInfoForm));
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageMain = new System.Windows.Forms.TabPage();
            this.btResetCounters = new System.Windows.Forms.Button();
            this.gbLastErrors = new System.Windows.Forms.GroupBox();
            this.txtPreviousLocation = new System.Windows.Forms.TextBox();
            this.lbLastProgramInformation = new System.Windows.Forms.Label();
            this.txtException = new System.Windows.Forms.TextBox();
            this.lbException = new System.Windows.Forms.Label();
            this.txtWatchdog = new System.Windows.Forms.TextBox();
            this.lbWatchdog = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtDeviceSysInfo = new System.Windows.Forms.TextBox();
            this.lbResetInfo = new System.Windows.Forms.Label();
            this.btUpdateInverter = new System.Windows.Forms.Button();
            this.lbInternalSerial = new System.Windows.Forms.Label();
            this.txtLowVoltage = new System.Windows.Forms.TextBox();
            this.lbLocationDescription = new System.Windows.Forms.Label();
            this.lbInverterLowVoltage = new System.Windows.Forms.Label();
            this.txtInternalSerial = new System.Windows.Forms.TextBox();
            this.txtHighVoltage = new System.Windows.Forms.TextBox();
            this.txtLocationDescription = new System.Windows.Forms.TextBox();
            this.lbInverterHighVoltage = new System.Windows.Forms.Label();
            this.lbFirmwareVersion = new System.Windows.Forms.Label();
            this.cbSimulationMode = new System.Windows.Forms.CheckBox();
            this.txtFirmwareVersion = new System.Windows.Forms.TextBox();
            this.cbDebugTraceDevice = new System.Windows.Forms.CheckBox();
            this.lbInverterVersion = new System.Windows.Forms.Label();
            this.btFirmwareUpdate = new System.Windows.Forms.Button();
            this.txtInverterVersion = new System.Windows.Forms.TextBox();
            this.btReset = new System.Windows.Forms.Button();
            this.lbDeviceRevision = new System.Windows.Forms.Label();
            this.txtBootloaderVersion = new System.Windows.Forms.TextBox();
            this.txtDeviceRevision = new System.Windows.Forms.TextBox();
            this.lbBootloaderVersion = new System.Windows.Forms.Label();
            this.tabAnalogValues = new System.Windows.Forms.TabPage();
            this.flowAnalog = new System.Windows.Forms.FlowLayoutPanel();
            this.panelVrefCorrection = new System.Windows.Forms.Panel();
            this.lbVrefCorrection = new System.Windows.Forms.Label();
            this.numVrefCorrection = new System.Windows.Forms.NumericUpDown();
            this.analogStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.analogQueueStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.irqStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.tabInverterStats = new System.Windows.Forms.TabPage();
            this.panelInverterStats = new System.Windows.Forms.Panel();
            this.flowInverter = new System.Windows.Forms.FlowLayoutPanel();
            this.inverterStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.invStatus = new BelnoRo.UI.Helpers.StatisticsListView();
            this.tabPageDeviceStats = new System.Windows.Forms.TabPage();
            this.flowDevice = new System.Windows.Forms.FlowLayoutPanel();
            this.localUsbStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.deviceUsbStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.bmsStats = new BelnoRo.UI.Helpers.StatisticsListView();
            this.tabPageBmsAStats = new System.Windows.Forms.TabPage();
            this.flowBmsA = new System.Windows.Forms.FlowLayoutPanel();
            this.bmsStatsA = new BelnoRo.UI.Helpers.StatisticsListView();
            this.canStatsA = new BelnoRo.UI.Helpers.StatisticsListView();
            this.hsiStatsA = new BelnoRo.UI.Helpers.StatisticsListView();
            this.tabPageBmsBStats = new System.Windows.Forms.TabPage();
            this.flowBmsB = new System.Windows.Forms.FlowLayoutPanel();
            this.bmsStatsB = new BelnoRo.UI.Helpers.StatisticsListView();
            this.canStatsB = new BelnoRo.UI.Helpers.StatisticsListView();
            this.hsiStatsB = new BelnoRo.UI.Helpers.StatisticsListView();
            this.statsUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl.SuspendLayout();
            this.tabPageMain.SuspendLayout();
            this.gbLastErrors.SuspendLayout();
            this.tabAnalogValues.SuspendLayout();
            this.flowAnalog.SuspendLayout();
            this.panelVrefCorrection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numVrefCorrection)).BeginInit();
            this.tabInverterStats.SuspendLayout();
            this.panelInverterStats.SuspendLayout();
            this.flowInverter.SuspendLayout();
            this.tabPageDeviceStats.SuspendLayout();
            this.flowDevice.SuspendLayout();
            this.tabPageBmsAStats.SuspendLayout();
            this.flowBmsA.SuspendLayout();
            this.tabPageBmsBStats.SuspendLayout();
            this.flowBmsB.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageMain);
            this.tabControl.Controls.Add(this.tabAnalogValues);
            this.tabControl.Controls.Add(this.tabInverterStats);
            this.tabControl.Controls.Add(this.tabPageDeviceStats);
            this.tabControl.Controls.Add(this.tabPageBmsAStats);
            this.tabControl.Controls.Add(this.tabPageBmsBStats);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPageMain
            // 
            this.tabPageMain.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageMain.Controls.Add(this.btResetCounters);
            this.tabPageMain.Controls.Add(this.gbLastErrors);
            this.tabPageMain.Controls.Add(this.txtDescription);
            this.tabPageMain.Controls.Add(this.txtDeviceSysInfo);
            this.tabPageMain.Controls.Add(this.lbResetInfo);
            this.tabPageMain.Controls.Add(this.btUpdateInverter);
            this.tabPageMain.Controls.Add(this.lbInternalSerial);
            this.tabPageMain.Controls.Add(this.txtLowVoltage);
            this.tabPageMain.Controls.Add(this.lbLocationDescription);
            this.tabPageMain.Controls.Add(this.lbInverterLowVoltage);
            this.tabPageMain.Controls.Add(this.txtInternalSerial);
            this.tabPageMain.Controls.Add(this.txtHighVoltage);
            this.tabPageMain.Controls.Add(this.txtLocationDescription);
            this.tabPageMain.Controls.Add(this.lbInverterHighVoltage);
            this.tabPageMain.Controls.Add(this.lbFirmwareVersion);
            this.tabPageMain.Controls.Add(this.cbSimulationMode);
            this.tabPageMain.Controls.Add(this.txtFirmwareVersion);
            this.tabPageMain.Controls.Add(this.cbDebugTraceDevice);
            this.tabPageMain.Controls.Add(this.lbInverterVersion);
            this.tabPageMain.Controls.Add(this.btFirmwareUpdate);
            this.tabPageMain.Controls.Add(this.txtInverterVersion);
            this.tabPageMain.Controls.Add(this.btReset);
            this.tabPageMain.Controls.Add(this.lbDeviceRevision);
            this.tabPageMain.Controls.Add(this.txtBootloaderVersion);
            this.tabPageMain.Controls.Add(this.txtDeviceRevision);
            this.tabPageMain.Controls.Add(this.lbBootloaderVersion);
            resources.ApplyResources(this.tabPageMain, "tabPageMain");
            this.tabPageMain.Name = "tabPageMain";
            // 
            // btResetCounters
            // 
            resources.ApplyResources(this.btResetCounters, "btResetCounters");
            this.btResetCounters.Name = "btResetCounters";
            this.btResetCounters.UseVisualStyleBackColor = true;
            this.btResetCounters.Click += new System.EventHandler(this.btResetCounters_Click);
            // 
            // gbLastErrors
            // 
            this.gbLastErrors.Controls.Add(this.txtPreviousLocation);
            this.gbLastErrors.Controls.Add(this.lbLastProgramInformation);
            this.gbLastErrors.Controls.Add(this.txtException);
            this.gbLastErrors.Controls.Add(this.lbException);
            this.gbLastErrors.Controls.Add(this.txtWatchdog);
            this.gbLastErrors.Controls.Add(this.lbWatchdog);
            this.gbLastErrors.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.gbLastErrors, "gbLastErrors");
            this.gbLastErrors.Name = "gbLastErrors";
            this.gbLastErrors.TabStop = false;
            // 
            // txtPreviousLocation
            // 
            resources.ApplyResources(this.txtPreviousLocation, "txtPreviousLocation");
            this.txtPreviousLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPreviousLocation.Name = "txtPreviousLocation";
            this.txtPreviousLocation.ReadOnly = true;
            // 
            // lbLastProgramInformation
            // 
            resources.ApplyResources(this.lbLastProgramInformation, "lbLastProgramInformation");
            this.lbLastProgramInformation.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbLastProgramInformation.Name = "lbLastProgramInformation";
            // 
            // txtException
            // 
            resources.ApplyResources(this.txtException, "txtException");
            this.txtException.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtException.Name = "txtException";
            this.txtException.ReadOnly = true;
            // 
            // lbException
            // 
            resources.ApplyResources(this.lbException, "lbException");
            this.lbException.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbException.Name = "lbException";
            // 
            // txtWatchdog
            // 
            resources.ApplyResources(this.txtWatchdog, "txtWatchdog");
            this.txtWatchdog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtWatchdog.Name = "txtWatchdog";
            this.txtWatchdog.ReadOnly = true;
            // 
            // lbWatchdog
            // 
            resources.ApplyResources(this.lbWatchdog, "lbWatchdog");
            this.lbWatchdog.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbWatchdog.Name = "lbWatchdog";
            // 
            // txtDescription
            // 
            resources.ApplyResources(this.txtDescription, "txtDescription");
            this.txtDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            // 
            // txtDeviceSysInfo
            // 
            resources.ApplyResources(this.txtDeviceSysInfo, "txtDeviceSysInfo");
            this.txtDeviceSysInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDeviceSysInfo.Name = "txtDeviceSysInfo";
            this.txtDeviceSysInfo.ReadOnly = true;
            // 
            // lbResetInfo
            // 
            resources.ApplyResources(this.lbResetInfo, "lbResetInfo");
            this.lbResetInfo.Name = "lbResetInfo";
            // 
            // btUpdateInverter
            // 
            resources.ApplyResources(this.btUpdateInverter, "btUpdateInverter");
            this.btUpdateInverter.Name = "btUpdateInverter";
            this.btUpdateInverter.UseVisualStyleBackColor = true;
            this.btUpdateInverter.Click += new System.EventHandler(this.btInverterUpdate_Click);
            // 
            // lbInternalSerial
            // 
            resources.ApplyResources(this.lbInternalSerial, "lbInternalSerial");
            this.lbInternalSerial.Name = "lbInternalSerial";
            // 
            // txtLowVoltage
            // 
            resources.ApplyResources(this.txtLowVoltage, "txtLowVoltage");
            this.txtLowVoltage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLowVoltage.Name = "txtLowVoltage";
            this.txtLowVoltage.ReadOnly = true;
            // 
            // lbLocationDescription
            // 
            resources.ApplyResources(this.lbLocationDescription, "lbLocationDescription");
            this.lbLocationDescription.Name = "lbLocationDescription";
            // 
            // lbInverterLowVoltage
            // 
            resources.ApplyResources(this.lbInverterLowVoltage, "lbInverterLowVoltage");
            this.lbInverterLowVoltage.Name = "lbInverterLowVoltage";
            // 
            // txtInternalSerial
            // 
            resources.ApplyResources(this.txtInternalSerial, "txtInternalSerial");
            this.txtInternalSerial.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtInternalSerial.Name = "txtInternalSerial";
            this.txtInternalSerial.ReadOnly = true;
            // 
            // txtHighVoltage
            // 
            resources.ApplyResources(this.txtHighVoltage, "txtHighVoltage");
            this.txtHighVoltage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtHighVoltage.Name = "txtHighVoltage";
            this.txtHighVoltage.ReadOnly = true;
            // 
            // txtLocationDescription
            // 
            resources.ApplyResources(this.txtLocationDescription, "txtLocationDescription");
            this.txtLocationDescription.Name = "txtLocationDescription";
            this.txtLocationDescription.Tag = "";
            // 
            // lbInverterHighVoltage
            // 
            resources.ApplyResources(this.lbInverterHighVoltage, "lbInverterHighVoltage");
            this.lbInverterHighVoltage.Name = "lbInverterHighVoltage";
            // 
            // lbFirmwareVersion
            // 
            resources.ApplyResources(this.lbFirmwareVersion, "lbFirmwareVersion");
            this.lbFirmwareVersion.Name = "lbFirmwareVersion";
            // 
            // cbSimulationMode
            // 
            resources.ApplyResources(this.cbSimulationMode, "cbSimulationMode");
            this.cbSimulationMode.Name = "cbSimulationMode";
            this.cbSimulationMode.UseVisualStyleBackColor = true;
            // 
            // txtFirmwareVersion
            // 
            resources.ApplyResources(this.txtFirmwareVersion, "txtFirmwareVersion");
            this.txtFirmwareVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtFirmwareVersion.Name = "txtFirmwareVersion";
            this.txtFirmwareVersion.ReadOnly = true;
            // 
            // cbDebugTraceDevice
            // 
            resources.ApplyResources(this.cbDebugTraceDevice, "cbDebugTraceDevice");
            this.cbDebugTraceDevice.Name = "cbDebugTraceDevice";
            this.cbDebugTraceDevice.UseVisualStyleBackColor = true;
            // 
            // lbInverterVersion
            // 
            resources.ApplyResources(this.lbInverterVersion, "lbInverterVersion");
            this.lbInverterVersion.Name = "lbInverterVersion";
            // 
            // btFirmwareUpdate
            // 
            resources.ApplyResources(this.btFirmwareUpdate, "btFirmwareUpdate");
            this.btFirmwareUpdate.Name = "btFirmwareUpdate";
            this.btFirmwareUpdate.UseVisualStyleBackColor = true;
            this.btFirmwareUpdate.Click += new System.EventHandler(this.btFirmwareUpdate_Click);
            // 
            // txtInverterVersion
            // 
            resources.ApplyResources(this.txtInverterVersion, "txtInverterVersion");
            this.txtInverterVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtInverterVersion.Name = "txtInverterVersion";
            this.txtInverterVersion.ReadOnly = true;
            // 
            // btReset
            // 
            resources.ApplyResources(this.btReset, "btReset");
            this.btReset.Name = "btReset";
            this.btReset.UseVisualStyleBackColor = true;
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            // 
            // lbDeviceRevision
            // 
            resources.ApplyResources(this.lbDeviceRevision, "lbDeviceRevision");
            this.lbDeviceRevision.Name = "lbDeviceRevision";
            // 
            // txtBootloaderVersion
            // 
            resources.ApplyResources(this.txtBootloaderVersion, "txtBootloaderVersion");
            this.txtBootloaderVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtBootloaderVersion.Name = "txtBootloaderVersion";
            this.txtBootloaderVersion.ReadOnly = true;
            // 
            // txtDeviceRevision
            // 
            resources.ApplyResources(this.txtDeviceRevision, "txtDeviceRevision");
            this.txtDeviceRevision.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDeviceRevision.Name = "txtDeviceRevision";
            this.txtDeviceRevision.ReadOnly = true;
            // 
            // lbBootloaderVersion
            // 
            resources.ApplyResources(this.lbBootloaderVersion, "lbBootloaderVersion");
            this.lbBootloaderVersion.Name = "lbBootloaderVersion";
            // 
            // tabAnalogValues
            // 
            this.tabAnalogValues.Controls.Add(this.flowAnalog);
            resources.ApplyResources(this.tabAnalogValues, "tabAnalogValues");
            this.tabAnalogValues.Name = "tabAnalogValues";
            this.tabAnalogValues.UseVisualStyleBackColor = true;
            // 
            // flowAnalog
            // 
            resources.ApplyResources(this.flowAnalog, "flowAnalog");
            this.flowAnalog.BackColor = System.Drawing.SystemColors.Control;
            this.flowAnalog.Controls.Add(this.panelVrefCorrection);
            this.flowAnalog.Controls.Add(this.analogStats);
            this.flowAnalog.Controls.Add(this.analogQueueStats);
            this.flowAnalog.Controls.Add(this.irqStats);
            this.flowAnalog.Name = "flowAnalog";
            // 
            // panelVrefCorrection
            // 
            this.panelVrefCorrection.Controls.Add(this.lbVrefCorrection);
            this.panelVrefCorrection.Controls.Add(this.numVrefCorrection);
            resources.ApplyResources(this.panelVrefCorrection, "panelVrefCorrection");
            this.panelVrefCorrection.Name = "panelVrefCorrection";
            // 
            // lbVrefCorrection
            // 
            this.lbVrefCorrection.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.lbVrefCorrection, "lbVrefCorrection");
            this.lbVrefCorrection.Name = "lbVrefCorrection";
            // 
            // numVrefCorrection
            // 
            this.numVrefCorrection.DecimalPlaces = 6;
            this.numVrefCorrection.Increment = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            resources.ApplyResources(this.numVrefCorrection, "numVrefCorrection");
            this.numVrefCorrection.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.numVrefCorrection.Name = "numVrefCorrection";
            // 
            // analogStats
            // 
            this.analogStats.HeaderTitle = "Analog";
            resources.ApplyResources(this.analogStats, "analogStats");
            this.analogStats.Manager = null;
            this.analogStats.Name = "analogStats";
            // 
            // analogQueueStats
            // 
            this.analogQueueStats.HeaderTitle = "Data Queue";
            resources.ApplyResources(this.analogQueueStats, "analogQueueStats");
            this.analogQueueStats.Manager = null;
            this.analogQueueStats.Name = "analogQueueStats";
            // 
            // irqStats
            // 
            this.irqStats.HeaderTitle = "IRQ Stats";
            resources.ApplyResources(this.irqStats, "irqStats");
            this.irqStats.Manager = null;
            this.irqStats.Name = "irqStats";
            // 
            // tabInverterStats
            // 
            this.tabInverterStats.Controls.Add(this.panelInverterStats);
            resources.ApplyResources(this.tabInverterStats, "tabInverterStats");
            this.tabInverterStats.Name = "tabInverterStats";
            this.tabInverterStats.UseVisualStyleBackColor = true;
            // 
            // panelInverterStats
            // 
            resources.ApplyResources(this.panelInverterStats, "panelInverterStats");
            this.panelInverterStats.BackColor = System.Drawing.SystemColors.Control;
            this.panelInverterStats.Controls.Add(this.flowInverter);
            this.panelInverterStats.Name = "panelInverterStats";
            // 
            // flowInverter
            // 
            resources.ApplyResources(this.flowInverter, "flowInverter");
            this.flowInverter.Controls.Add(this.inverterStats);
            this.flowInverter.Controls.Add(this.invStatus);
            this.flowInverter.Name = "flowInverter";
            // 
            // inverterStats
            // 
            resources.ApplyResources(this.inverterStats, "inverterStats");
            this.inverterStats.HeaderTitle = "Inverter Stats";
            this.inverterStats.Manager = null;
            this.inverterStats.Name = "inverterStats";
            // 
            // invStatus
            // 
            resources.ApplyResources(this.invStatus, "invStatus");
            this.invStatus.HeaderTitle = "Inverter Status";
            this.invStatus.Manager = null;
            this.invStatus.Name = "invStatus";
            // 
            // tabPageDeviceStats
            // 
            this.tabPageDeviceStats.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDeviceStats.Controls.Add(this.flowDevice);
            resources.ApplyResources(this.tabPageDeviceStats, "tabPageDeviceStats");
            this.tabPageDeviceStats.Name = "tabPageDeviceStats";
            // 
            // flowDevice
            // 
            resources.ApplyResources(this.flowDevice, "flowDevice");
            this.flowDevice.Controls.Add(this.localUsbStats);
            this.flowDevice.Controls.Add(this.deviceUsbStats);
            this.flowDevice.Controls.Add(this.bmsStats);
            this.flowDevice.Name = "flowDevice";
            // 
            // localUsbStats
            // 
            resources.ApplyResources(this.localUsbStats, "localUsbStats");
            this.localUsbStats.HeaderTitle = "Local USB Stats";
            this.localUsbStats.Manager = null;
            this.localUsbStats.Name = "localUsbStats";
            // 
            // deviceUsbStats
            // 
            resources.ApplyResources(this.deviceUsbStats, "deviceUsbStats");
            this.deviceUsbStats.HeaderTitle = "Device USB Stats";
            this.deviceUsbStats.Manager = null;
            this.deviceUsbStats.Name = "deviceUsbStats";
            // 
            // bmsStats
            // 
            this.bmsStats.HeaderTitle = "BMS Stats";
            resources.ApplyResources(this.bmsStats, "bmsStats");
            this.bmsStats.Manager = null;
            this.bmsStats.Name = "bmsStats";
            // 
            // tabPageBmsAStats
            // 
            this.tabPageBmsAStats.Controls.Add(this.flowBmsA);
            resources.ApplyResources(this.tabPageBmsAStats, "tabPageBmsAStats");
            this.tabPageBmsAStats.Name = "tabPageBmsAStats";
            this.tabPageBmsAStats.UseVisualStyleBackColor = true;
            // 
            // flowBmsA
            // 
            resources.ApplyResources(this.flowBmsA, "flowBmsA");
            this.flowBmsA.BackColor = System.Drawing.SystemColors.Control;
            this.flowBmsA.Controls.Add(this.bmsStatsA);
            this.flowBmsA.Controls.Add(this.canStatsA);
            this.flowBmsA.Controls.Add(this.hsiStatsA);
            this.flowBmsA.Name = "flowBmsA";
            // 
            // bmsStatsA
            // 
            resources.ApplyResources(this.bmsStatsA, "bmsStatsA");
            this.bmsStatsA.HeaderTitle = "BMS Stats";
            this.bmsStatsA.Manager = null;
            this.bmsStatsA.Name = "bmsStatsA";
            // 
            // canStatsA
            // 
            resources.ApplyResources(this.canStatsA, "canStatsA");
            this.canStatsA.HeaderTitle = "Cable CAN Stats";
            this.canStatsA.Manager = null;
            this.canStatsA.Name = "canStatsA";
            // 
            // hsiStatsA
            // 
            resources.ApplyResources(this.hsiStatsA, "hsiStatsA");
            this.hsiStatsA.HeaderTitle = "Cable HSI Stats";
            this.hsiStatsA.Manager = null;
            this.hsiStatsA.Name = "hsiStatsA";
            // 
            // tabPageBmsBStats
            // 
            this.tabPageBmsBStats.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageBmsBStats.Controls.Add(this.flowBmsB);
            resources.ApplyResources(this.tabPageBmsBStats, "tabPageBmsBStats");
            this.tabPageBmsBStats.Name = "tabPageBmsBStats";
            // 
            // flowBmsB
            // 
            resources.ApplyResources(this.flowBmsB, "flowBmsB");
            this.flowBmsB.Controls.Add(this.bmsStatsB);
            this.flowBmsB.Controls.Add(this.canStatsB);
            this.flowBmsB.Controls.Add(this.hsiStatsB);
            this.flowBmsB.Name = "flowBmsB";
            // 
            // bmsStatsB
            // 
            resources.ApplyResources(this.bmsStatsB, "bmsStatsB");
            this.bmsStatsB.HeaderTitle = "BMS Stats";
            this.bmsStatsB.Manager = null;
            this.bmsStatsB.Name = "bmsStatsB";
            // 
            // canStatsB
            // 
            resources.ApplyResources(this.canStatsB, "canStatsB");
            this.canStatsB.HeaderTitle = "Cable CAN Stats";
            this.canStatsB.Manager = null;
            this.canStatsB.Name = "canStatsB";
            // 
            // hsiStatsB
            // 
            resources.ApplyResources(this.hsiStatsB, "hsiStatsB");
            this.hsiStatsB.HeaderTitle = "Cable HSI Stats";
            this.hsiStatsB.Manager = null;
            this.hsiStatsB.Name = "hsiStatsB";
            // 
            // statsUpdateTimer
            // 
            this.statsUpdateTimer.Interval = 50;
            this.statsUpdateTimer.Tick += new System.EventHandler(this.statsUpdateTimer_Tick);
            // 
            // DeviceInfoForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.Name = "DeviceInfoForm";
            this.Shown += new System.EventHandler(this.DeviceInfoForm_Shown);
            this.tabControl.ResumeLayout(false);
            this.tabPageMain.ResumeLayout(false);
            this.tabPageMain.PerformLayout();
            this.gbLastErrors.ResumeLayout(false);
            this.gbLastErrors.PerformLayout();
            this.tabAnalogValues.ResumeLayout(false);
            this.flowAnalog.ResumeLayout(false);
            this.panelVrefCorrection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numVrefCorrection)).EndInit();
            this.tabInverterStats.ResumeLayout(false);
            this.panelInverterStats.ResumeLayout(false);
            this.flowInverter.ResumeLayout(false);
            this.tabPageDeviceStats.ResumeLayout(false);
            this.flowDevice.ResumeLayout(false);
            this.tabPageBmsAStats.ResumeLayout(false);
            this.flowBmsA.ResumeLayout(false);
            this.tabPageBmsBStats.ResumeLayout(false);
            this.flowBmsB.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
