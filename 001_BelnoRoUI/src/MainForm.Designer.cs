using System;
using System.Resources;
using System.Windows.Forms;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI
{
    partial class MainForm
    {
        /// <summary>
        /// Initializes the component.
        /// </summary>
        /// <remarks>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </remarks>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainerDevices = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.listViewDevices = new System.Windows.Forms.ListView();
            this.columnHeaderBattery = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripDevices = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miStartAnalysis = new System.Windows.Forms.ToolStripMenuItem();
            this.miStopAnalysis = new System.Windows.Forms.ToolStripMenuItem();
            this.miRecoverBattery = new System.Windows.Forms.ToolStripMenuItem();
            this.quickTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miBMSScanner = new System.Windows.Forms.ToolStripMenuItem();
            this.miBMSReader = new System.Windows.Forms.ToolStripMenuItem();
            this.readBMSEventLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateBMSFirmwareToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.updateConverterFirmwareToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.chargeDoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearWarningToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.showDebugWindowToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.configureLoggerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetSlotStateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cableUnlockFormToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.progressImageList = new System.Windows.Forms.ImageList(this.components);
            this.actionPanel = new BelnoRo.UI.Helpers.ActionPanel();
            this.tabControl = new BelnoRo.UI.Helpers.TabCtlEx();
            this.tabProgressList = new System.Windows.Forms.ImageList(this.components);
            this.fileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.newAnalysisToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openExamplesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makePDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorFile1 = new System.Windows.Forms.ToolStripSeparator();
            this.allMeasurementsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.recentFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.resultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.profilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorFile4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.overviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideDisconnectedDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startMeasurementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopMeasurementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chargeBatteryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quickTestToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.bMSScannerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readBMSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readBMSEventLogToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.updateBMSFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateConverterFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearWarningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.showDebugWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureLoggerToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cableUnlockFormToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetSlotStateToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.devicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadToManufacturerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.administratorModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.manageBatteryProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.companyLogoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.profileLicenseManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateBatteryProfiles = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.updateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.documentationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.questionsAndAnswersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.internalWebPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.supportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.plugInsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutBatteryAnalyserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugAllDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendErrorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendStateDoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateTestExceptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forceStateTimeoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.crashAppToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbToggleDevicePanel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.newAnalysisToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.savePDFToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.tsbUploadToServer = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAllMeasurements = new System.Windows.Forms.ToolStripButton();
            this.toolStripBtnMngProfiles = new System.Windows.Forms.ToolStripButton();
            this.toolStripBtnPreferences = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.welcomsPageToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.manualToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.tsbShowCurrentProfile = new System.Windows.Forms.ToolStripButton();
            this.openResultDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveResultFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openExampleDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.savePDFFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerDevices)).BeginInit();
            this.splitContainerDevices.Panel1.SuspendLayout();
            this.splitContainerDevices.Panel2.SuspendLayout();
            this.splitContainerDevices.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.contextMenuStripDevices.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerDevices
            // 
            resources.ApplyResources(this.splitContainerDevices, "splitContainerDevices");
            this.splitContainerDevices.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerDevices.Name = "splitContainerDevices";
            // 
            // splitContainerDevices.Panel1
            // 
            this.splitContainerDevices.Panel1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.splitContainerDevices.Panel1, "splitContainerDevices.Panel1");
            // 
            // splitContainerDevices.Panel2
            // 
            this.splitContainerDevices.Panel2.Controls.Add(this.tabControl);
            resources.ApplyResources(this.splitContainerDevices.Panel2, "splitContainerDevices.Panel2");
            this.splitContainerDevices.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerDevices_SplitterMoved);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.listViewDevices, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.actionPanel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // listViewDevices
            // 
            this.listViewDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderBattery,
            this.columnHeaderName,
            this.columnHeaderStatus});
            this.listViewDevices.ContextMenuStrip = this.contextMenuStripDevices;
            resources.ApplyResources(this.listViewDevices, "listViewDevices");
            this.listViewDevices.FullRowSelect = true;
            this.listViewDevices.HideSelection = false;
            this.listViewDevices.MultiSelect = false;
            this.listViewDevices.Name = "listViewDevices";
            this.listViewDevices.ShowItemToolTips = true;
            this.listViewDevices.Sorting = System.Windows.Forms.SortOrder.Descending;
            this.listViewDevices.StateImageList = this.progressImageList;
            this.toolTip1.SetToolTip(this.listViewDevices, resources.GetString("listViewDevices.ToolTip"));
            this.listViewDevices.UseCompatibleStateImageBehavior = false;
            this.listViewDevices.View = System.Windows.Forms.View.Details;
            this.listViewDevices.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listViewDevices_ColumnWidthChanged);
            this.listViewDevices.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
            this.listViewDevices.SelectedIndexChanged += new System.EventHandler(this.listViewDevices_SelectedIndexChanged);
            // 
            // columnHeaderBattery
            // 
            resources.ApplyResources(this.columnHeaderBattery, "columnHeaderBattery");
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderStatus
            // 
            resources.ApplyResources(this.columnHeaderStatus, "columnHeaderStatus");
            // 
            // contextMenuStripDevices
            // 
            this.contextMenuStripDevices.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miStartAnalysis,
            this.miStopAnalysis,
            this.miRecoverBattery,
            this.quickTestToolStripMenuItem,
            this.miBMSScanner,
            this.miBMSReader,
            this.readBMSEventLogToolStripMenuItem,
            this.updateBMSFirmwareToolStripMenuItem1,
            this.updateConverterFirmwareToolStripMenuItem1,
            this.chargeDoneToolStripMenuItem,
            this.clearWarningToolStripMenuItem1,
            this.toolStripMenuItem5,
            this.showDebugWindowToolStripMenuItem1,
            this.configureLoggerToolStripMenuItem,
            this.resetSlotStateToolStripMenuItem,
            this.cableUnlockFormToolStripMenuItem1});
            this.contextMenuStripDevices.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStripDevices, "contextMenuStripDevices");
            this.contextMenuStripDevices.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripDevices_Opening);
            // 
            // miStartAnalysis
            // 
            this.miStartAnalysis.Image = global::BelnoRo.Properties.Resources.Play_32x32;
            this.miStartAnalysis.Name = "miStartAnalysis";
            resources.ApplyResources(this.miStartAnalysis, "miStartAnalysis");
            this.miStartAnalysis.Click += new System.EventHandler(this.startAnalysisToolStripMenuItem_Click);
            // 
            // miStopAnalysis
            // 
            this.miStopAnalysis.Image = global::BelnoRo.Properties.Resources.Stop_32x32;
            this.miStopAnalysis.Name = "miStopAnalysis";
            resources.ApplyResources(this.miStopAnalysis, "miStopAnalysis");
            this.miStopAnalysis.Click += new System.EventHandler(this.stopAnalysisToolStripMenuItem_Click);
            // 
            // miRecoverBattery
            // 
            this.miRecoverBattery.Name = "miRecoverBattery";
            resources.ApplyResources(this.miRecoverBattery, "miRecoverBattery");
            this.miRecoverBattery.Click += new System.EventHandler(this.miRecoverBattery_Click);
            // 
            // quickTestToolStripMenuItem
            // 
            this.quickTestToolStripMenuItem.Name = "quickTestToolStripMenuItem";
            resources.ApplyResources(this.quickTestToolStripMenuItem, "quickTestToolStripMenuItem");
            this.quickTestToolStripMenuItem.Click += new System.EventHandler(this.quickTestToolStripMenuItem_Click);
            // 
            // miBMSScanner
            // 
            this.miBMSScanner.Name = "miBMSScanner";
            resources.ApplyResources(this.miBMSScanner, "miBMSScanner");
            this.miBMSScanner.Click += new System.EventHandler(this.miBMSScanner_Click);
            // 
            // miBMSReader
            // 
            this.miBMSReader.Name = "miBMSReader";
            resources.ApplyResources(this.miBMSReader, "miBMSReader");
            this.miBMSReader.Click += new System.EventHandler(this.miSBSBMSReader_Click);
            // 
            // readBMSEventLogToolStripMenuItem
            // 
            this.readBMSEventLogToolStripMenuItem.Name = "readBMSEventLogToolStripMenuItem";
            resources.ApplyResources(this.readBMSEventLogToolStripMenuItem, "readBMSEventLogToolStripMenuItem");
            this.readBMSEventLogToolStripMenuItem.Click += new System.EventHandler(this.readBMSEventLogToolStripMenuItem_Click);
            // 
            // updateBMSFirmwareToolStripMenuItem1
            // 
            this.updateBMSFirmwareToolStripMenuItem1.Name = "updateBMSFirmwareToolStripMenuItem1";
            resources.ApplyResources(this.updateBMSFirmwareToolStripMenuItem1, "updateBMSFirmwareToolStripMenuItem1");
            this.updateBMSFirmwareToolStripMenuItem1.Click += new System.EventHandler(this.updateBMSFirmwareToolStripMenuItem1_Click);
            // 
            // updateConverterFirmwareToolStripMenuItem1
            // 
            this.updateConverterFirmwareToolStripMenuItem1.Name = "updateConverterFirmwareToolStripMenuItem1";
            resources.ApplyResources(this.updateConverterFirmwareToolStripMenuItem1, "updateConverterFirmwareToolStripMenuItem1");
            this.updateConverterFirmwareToolStripMenuItem1.Click += new System.EventHandler(this.updateConverterFirmwareToolStripMenuItem_Click);
            // 
            // chargeDoneToolStripMenuItem
            // 
            this.chargeDoneToolStripMenuItem.Name = "chargeDoneToolStripMenuItem";
            resources.ApplyResources(this.chargeDoneToolStripMenuItem, "chargeDoneToolStripMenuItem");
            this.chargeDoneToolStripMenuItem.Click += new System.EventHandler(this.chargeDoneToolStripMenuItem_Click);
            // 
            // clearWarningToolStripMenuItem1
            // 
            this.clearWarningToolStripMenuItem1.Name = "clearWarningToolStripMenuItem1";
            resources.ApplyResources(this.clearWarningToolStripMenuItem1, "clearWarningToolStripMenuItem1");
            this.clearWarningToolStripMenuItem1.Click += new System.EventHandler(this.clearWarningToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // showDebugWindowToolStripMenuItem1
            // 
            this.showDebugWindowToolStripMenuItem1.Name = "showDebugWindowToolStripMenuItem1";
            resources.ApplyResources(this.showDebugWindowToolStripMenuItem1, "showDebugWindowToolStripMenuItem1");
            this.showDebugWindowToolStripMenuItem1.Click += new System.EventHandler(this.showDebugWindowToolStripMenuItem_Click);
            // 
            // configureLoggerToolStripMenuItem
            // 
            this.configureLoggerToolStripMenuItem.Name = "configureLoggerToolStripMenuItem";
            resources.ApplyResources(this.configureLoggerToolStripMenuItem, "configureLoggerToolStripMenuItem");
            this.configureLoggerToolStripMenuItem.Click += new System.EventHandler(this.configurateLoggerToolStripMenuItem_Click);
            // 
            // resetSlotStateToolStripMenuItem
            // 
            this.resetSlotStateToolStripMenuItem.Name = "resetSlotStateToolStripMenuItem";
            resources.ApplyResources(this.resetSlotStateToolStripMenuItem, "resetSlotStateToolStripMenuItem");
            this.resetSlotStateToolStripMenuItem.Click += new System.EventHandler(this.resetSlotStateToolStripMenuItem_Click);
            // 
            // cableUnlockFormToolStripMenuItem1
            // 
            this.cableUnlockFormToolStripMenuItem1.Name = "cableUnlockFormToolStripMenuItem1";
            resources.ApplyResources(this.cableUnlockFormToolStripMenuItem1, "cableUnlockFormToolStripMenuItem1");
            this.cableUnlockFormToolStripMenuItem1.Click += new System.EventHandler(this.cableUnlockFormToolStripMenuItem_Click);
            // 
            // progressImageList
            // 
            this.progressImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("progressImageList.ImageStream")));
            this.progressImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.progressImageList.Images.SetKeyName(0, "ba_no_battery_unselected.png");
            this.progressImageList.Images.SetKeyName(1, "ba_idle.png");
            this.progressImageList.Images.SetKeyName(2, "ba_running.png");
            this.progressImageList.Images.SetKeyName(3, "ba_warning.png");
            this.progressImageList.Images.SetKeyName(4, "ba_rdy.png");
            this.progressImageList.Images.SetKeyName(5, "ba_error.png");
            this.progressImageList.Images.SetKeyName(6, "ba_question_selected.png");
            this.progressImageList.Images.SetKeyName(7, "ba_notification_selected.png");
            // 
            // actionPanel
            // 
            resources.ApplyResources(this.actionPanel, "actionPanel");
            this.actionPanel.Name = "actionPanel";
            this.actionPanel.StartClicked += new System.EventHandler(this.btStartPause_Click);
            this.actionPanel.StopClicked += new System.EventHandler(this.btStop_Click);
            this.actionPanel.ChargeBatteryClicked += new System.EventHandler(this.btBatteryRecovery_Click);
            this.actionPanel.QuickTestClicked += new System.EventHandler(this.btQuickTest_Click);
            // 
            // tabControl
            // 
            this.tabControl.ConfirmOnClose = false;
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tabControl.ImageList = this.tabProgressList;
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SpecialImageOffset = 0;
            this.tabControl.TabStop = false;
            this.toolTip1.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabProgressList
            // 
            this.tabProgressList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tabProgressList.ImageStream")));
            this.tabProgressList.TransparentColor = System.Drawing.Color.Transparent;
            this.tabProgressList.Images.SetKeyName(0, "ba_no_battery.png");
            this.tabProgressList.Images.SetKeyName(1, "ba_idle_white_bg.png");
            this.tabProgressList.Images.SetKeyName(2, "ba_running_white_bg.png");
            this.tabProgressList.Images.SetKeyName(3, "ba_warning_white_bg.png");
            this.tabProgressList.Images.SetKeyName(4, "ba_rdy_white_bg.png");
            this.tabProgressList.Images.SetKeyName(5, "ba_error_white_bg.png");
            this.tabProgressList.Images.SetKeyName(6, "ba_question_selected.png");
            this.tabProgressList.Images.SetKeyName(7, "ba_notification_selected.png");
            this.tabProgressList.Images.SetKeyName(8, "ba_no_battery_unselected.png");
            this.tabProgressList.Images.SetKeyName(9, "ba_idle_white_bg_unselected.png");
            this.tabProgressList.Images.SetKeyName(10, "ba_running_white_bg_unselected.png");
            this.tabProgressList.Images.SetKeyName(11, "ba_warning_white_bg_unselected.png");
            this.tabProgressList.Images.SetKeyName(12, "ba_rdy_white_bg_unselected.png");
            this.tabProgressList.Images.SetKeyName(13, "ba_error_white_bg_unselected.png");
            this.tabProgressList.Images.SetKeyName(14, "ba_question_unselected.png");
            this.tabProgressList.Images.SetKeyName(15, "ba_notification_unselected.png");
            this.tabProgressList.Images.SetKeyName(16, "saveHS.png");
            this.tabProgressList.Images.SetKeyName(17, "AllMeasurements.png");
            this.tabProgressList.Images.SetKeyName(18, "base_globe_32.png");
            // 
            // fileToolStripMenuItem1
            // 
            this.fileToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newAnalysisToolStripMenuItem1,
            this.openToolStripMenuItem,
            this.openExamplesToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.makePDFToolStripMenuItem,
            this.printReportToolStripMenuItem,
            this.toolStripSeparatorFile1,
            this.allMeasurementsToolStripMenuItem,
            this.toolStripSeparator5,
            this.recentFileToolStripMenuItem,
            this.toolStripMenuItem7,
            this.toolStripMenuItem2,
            this.toolStripSeparatorFile4,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem1.Name = "fileToolStripMenuItem1";
            resources.ApplyResources(this.fileToolStripMenuItem1, "fileToolStripMenuItem1");
            // 
            // newAnalysisToolStripMenuItem1
            // 
            resources.ApplyResources(this.newAnalysisToolStripMenuItem1, "newAnalysisToolStripMenuItem1");
            this.newAnalysisToolStripMenuItem1.Name = "newAnalysisToolStripMenuItem1";
            this.newAnalysisToolStripMenuItem1.Click += new System.EventHandler(this.newToolStripButton_Click);
            // 
            // openToolStripMenuItem
            // 
            resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.OpenResultFileDialog);
            // 
            // openExamplesToolStripMenuItem
            // 
            resources.ApplyResources(this.openExamplesToolStripMenuItem, "openExamplesToolStripMenuItem");
            this.openExamplesToolStripMenuItem.Name = "openExamplesToolStripMenuItem";
            this.openExamplesToolStripMenuItem.Click += new System.EventHandler(this.openExamplesToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // makePDFToolStripMenuItem
            // 
            resources.ApplyResources(this.makePDFToolStripMenuItem, "makePDFToolStripMenuItem");
            this.makePDFToolStripMenuItem.Name = "makePDFToolStripMenuItem";
            this.makePDFToolStripMenuItem.Click += new System.EventHandler(this.makePDFToolStripMenuItem_Click);
            // 
            // printReportToolStripMenuItem
            // 
            this.printReportToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.PrintHS;
            this.printReportToolStripMenuItem.Name = "printReportToolStripMenuItem";
            resources.ApplyResources(this.printReportToolStripMenuItem, "printReportToolStripMenuItem");
            this.printReportToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuEntry_Click);
            // 
            // toolStripSeparatorFile1
            // 
            this.toolStripSeparatorFile1.Name = "toolStripSeparatorFile1";
            resources.ApplyResources(this.toolStripSeparatorFile1, "toolStripSeparatorFile1");
            // 
            // allMeasurementsToolStripMenuItem
            // 
            resources.ApplyResources(this.allMeasurementsToolStripMenuItem, "allMeasurementsToolStripMenuItem");
            this.allMeasurementsToolStripMenuItem.Name = "allMeasurementsToolStripMenuItem";
            this.allMeasurementsToolStripMenuItem.Click += new System.EventHandler(this.recentFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // recentFileToolStripMenuItem
            // 
            this.recentFileToolStripMenuItem.Name = "recentFileToolStripMenuItem";
            resources.ApplyResources(this.recentFileToolStripMenuItem, "recentFileToolStripMenuItem");
            this.recentFileToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.recentFileToolStripMenuItem_DropDownItemClicked);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resultsToolStripMenuItem,
            this.profilesToolStripMenuItem});
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // resultsToolStripMenuItem
            // 
            this.resultsToolStripMenuItem.Name = "resultsToolStripMenuItem";
            resources.ApplyResources(this.resultsToolStripMenuItem, "resultsToolStripMenuItem");
            this.resultsToolStripMenuItem.Click += new System.EventHandler(this.resultsToolStripMenuItem_Click);
            // 
            // profilesToolStripMenuItem
            // 
            this.profilesToolStripMenuItem.Name = "profilesToolStripMenuItem";
            resources.ApplyResources(this.profilesToolStripMenuItem, "profilesToolStripMenuItem");
            this.profilesToolStripMenuItem.Click += new System.EventHandler(this.profilesToolStripMenuItem_Click);
            // 
            // toolStripSeparatorFile4
            // 
            this.toolStripSeparatorFile4.Name = "toolStripSeparatorFile4";
            resources.ApplyResources(this.toolStripSeparatorFile4, "toolStripSeparatorFile4");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem1
            // 
            this.viewToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbarToolStripMenuItem,
            this.overviewToolStripMenuItem,
            this.hideDisconnectedDevicesToolStripMenuItem});
            this.viewToolStripMenuItem1.Name = "viewToolStripMenuItem1";
            resources.ApplyResources(this.viewToolStripMenuItem1, "viewToolStripMenuItem1");
            // 
            // toolbarToolStripMenuItem
            // 
            this.toolbarToolStripMenuItem.Checked = true;
            this.toolbarToolStripMenuItem.CheckOnClick = true;
            this.toolbarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolbarToolStripMenuItem.Name = "toolbarToolStripMenuItem";
            resources.ApplyResources(this.toolbarToolStripMenuItem, "toolbarToolStripMenuItem");
            this.toolbarToolStripMenuItem.Click += new System.EventHandler(this.toolbarToolStripMenuItem_Click);
            // 
            // overviewToolStripMenuItem
            // 
            this.overviewToolStripMenuItem.Name = "overviewToolStripMenuItem";
            resources.ApplyResources(this.overviewToolStripMenuItem, "overviewToolStripMenuItem");
            this.overviewToolStripMenuItem.Click += new System.EventHandler(this.overviewToolStripMenuItem_Click);
            // 
            // hideDisconnectedDevicesToolStripMenuItem
            // 
            this.hideDisconnectedDevicesToolStripMenuItem.Name = "hideDisconnectedDevicesToolStripMenuItem";
            resources.ApplyResources(this.hideDisconnectedDevicesToolStripMenuItem, "hideDisconnectedDevicesToolStripMenuItem");
            this.hideDisconnectedDevicesToolStripMenuItem.Click += new System.EventHandler(this.hideDisconnectedDevicesToolStripMenuItem_Click);
            // 
            // menuStrip
            // 
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem1,
            this.actionsToolStripMenuItem,
            this.viewToolStripMenuItem1,
            this.devicesToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.debugToolStripMenuItem});
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Stretch = false;
            // 
            // actionsToolStripMenuItem
            // 
            this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startMeasurementToolStripMenuItem,
            this.stopMeasurementToolStripMenuItem,
            this.chargeBatteryToolStripMenuItem,
            this.quickTestToolStripMenuItem1,
            this.bMSScannerToolStripMenuItem,
            this.readBMSToolStripMenuItem,
            this.readBMSEventLogToolStripMenuItem1,
            this.updateBMSFirmwareToolStripMenuItem,
            this.updateConverterFirmwareToolStripMenuItem,
            this.clearWarningToolStripMenuItem,
            this.toolStripMenuItem4,
            this.showDebugWindowToolStripMenuItem,
            this.configureLoggerToolStripMenuItem1,
            this.cableUnlockFormToolStripMenuItem,
            this.resetSlotStateToolStripMenuItem1});
            this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
            resources.ApplyResources(this.actionsToolStripMenuItem, "actionsToolStripMenuItem");
            // 
            // startMeasurementToolStripMenuItem
            // 
            this.startMeasurementToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.Play_32x32;
            this.startMeasurementToolStripMenuItem.Name = "startMeasurementToolStripMenuItem";
            resources.ApplyResources(this.startMeasurementToolStripMenuItem, "startMeasurementToolStripMenuItem");
            this.startMeasurementToolStripMenuItem.Click += new System.EventHandler(this.startMeasurementToolStripMenuItem_Click);
            // 
            // stopMeasurementToolStripMenuItem
            // 
            this.stopMeasurementToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.Stop_32x32;
            this.stopMeasurementToolStripMenuItem.Name = "stopMeasurementToolStripMenuItem";
            resources.ApplyResources(this.stopMeasurementToolStripMenuItem, "stopMeasurementToolStripMenuItem");
            this.stopMeasurementToolStripMenuItem.Click += new System.EventHandler(this.stopMeasurementToolStripMenuItem_Click);
            // 
            // chargeBatteryToolStripMenuItem
            // 
            this.chargeBatteryToolStripMenuItem.Name = "chargeBatteryToolStripMenuItem";
            resources.ApplyResources(this.chargeBatteryToolStripMenuItem, "chargeBatteryToolStripMenuItem");
            this.chargeBatteryToolStripMenuItem.Click += new System.EventHandler(this.chargeBatteryToolStripMenuItem_Click);
            // 
            // quickTestToolStripMenuItem1
            // 
            this.quickTestToolStripMenuItem1.Name = "quickTestToolStripMenuItem1";
            resources.ApplyResources(this.quickTestToolStripMenuItem1, "quickTestToolStripMenuItem1");
            this.quickTestToolStripMenuItem1.Click += new System.EventHandler(this.quickTestToolStripMenuItem1_Click);
            // 
            // bMSScannerToolStripMenuItem
            // 
            this.bMSScannerToolStripMenuItem.Name = "bMSScannerToolStripMenuItem";
            resources.ApplyResources(this.bMSScannerToolStripMenuItem, "bMSScannerToolStripMenuItem");
            this.bMSScannerToolStripMenuItem.Click += new System.EventHandler(this.bMSScannerToolStripMenuItem_Click);
            // 
            // readBMSToolStripMenuItem
            // 
            this.readBMSToolStripMenuItem.Name = "readBMSToolStripMenuItem";
            resources.ApplyResources(this.readBMSToolStripMenuItem, "readBMSToolStripMenuItem");
            this.readBMSToolStripMenuItem.Click += new System.EventHandler(this.readBMSToolStripMenuItem_Click);
            // 
            // readBMSEventLogToolStripMenuItem1
            // 
            this.readBMSEventLogToolStripMenuItem1.Name = "readBMSEventLogToolStripMenuItem1";
            resources.ApplyResources(this.readBMSEventLogToolStripMenuItem1, "readBMSEventLogToolStripMenuItem1");
            this.readBMSEventLogToolStripMenuItem1.Click += new System.EventHandler(this.readBMSEventLogToolStripMenuItem1_Click);
            // 
            // updateBMSFirmwareToolStripMenuItem
            // 
            this.updateBMSFirmwareToolStripMenuItem.Name = "updateBMSFirmwareToolStripMenuItem";
            resources.ApplyResources(this.updateBMSFirmwareToolStripMenuItem, "updateBMSFirmwareToolStripMenuItem");
            this.updateBMSFirmwareToolStripMenuItem.Click += new System.EventHandler(this.updateBMSFirmwareToolStripMenuItem_Click);
            // 
            // updateConverterFirmwareToolStripMenuItem
            // 
            this.updateConverterFirmwareToolStripMenuItem.Name = "updateConverterFirmwareToolStripMenuItem";
            resources.ApplyResources(this.updateConverterFirmwareToolStripMenuItem, "updateConverterFirmwareToolStripMenuItem");
            this.updateConverterFirmwareToolStripMenuItem.Click += new System.EventHandler(this.updateConverterFirmwareToolStripMenuItem_Click);
            // 
            // clearWarningToolStripMenuItem
            // 
            this.clearWarningToolStripMenuItem.Name = "clearWarningToolStripMenuItem";
            resources.ApplyResources(this.clearWarningToolStripMenuItem, "clearWarningToolStripMenuItem");
            this.clearWarningToolStripMenuItem.Click += new System.EventHandler(this.clearWarningToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // showDebugWindowToolStripMenuItem
            // 
            this.showDebugWindowToolStripMenuItem.Name = "showDebugWindowToolStripMenuItem";
            resources.ApplyResources(this.showDebugWindowToolStripMenuItem, "showDebugWindowToolStripMenuItem");
            this.showDebugWindowToolStripMenuItem.Click += new System.EventHandler(this.showDebugWindowToolStripMenuItem_Click);
            // 
            // configureLoggerToolStripMenuItem1
            // 
            this.configureLoggerToolStripMenuItem1.Name = "configureLoggerToolStripMenuItem1";
            resources.ApplyResources(this.configureLoggerToolStripMenuItem1, "configureLoggerToolStripMenuItem1");
            this.configureLoggerToolStripMenuItem1.Click += new System.EventHandler(this.configurateLoggerToolStripMenuItem_Click);
            // 
            // cableUnlockFormToolStripMenuItem
            // 
            this.cableUnlockFormToolStripMenuItem.Name = "cableUnlockFormToolStripMenuItem";
            resources.ApplyResources(this.cableUnlockFormToolStripMenuItem, "cableUnlockFormToolStripMenuItem");
            this.cableUnlockFormToolStripMenuItem.Click += new System.EventHandler(this.cableUnlockFormToolStripMenuItem_Click_1);
            // 
            // resetSlotStateToolStripMenuItem1
            // 
            this.resetSlotStateToolStripMenuItem1.Name = "resetSlotStateToolStripMenuItem1";
            resources.ApplyResources(this.resetSlotStateToolStripMenuItem1, "resetSlotStateToolStripMenuItem1");
            this.resetSlotStateToolStripMenuItem1.Click += new System.EventHandler(this.resetSlotStateToolStripMenuItem1_Click);
            // 
            // devicesToolStripMenuItem
            // 
            this.devicesToolStripMenuItem.Name = "devicesToolStripMenuItem";
            resources.ApplyResources(this.devicesToolStripMenuItem, "devicesToolStripMenuItem");
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uploadToManufacturerToolStripMenuItem,
            this.toolStripMenuItem8,
            this.toolStripMenuItem1,
            this.administratorModeToolStripMenuItem,
            this.toolStripSeparator9,
            this.manageBatteryProfilesToolStripMenuItem,
            this.toolStripMenuItemPreferences,
            this.companyLogoToolStripMenuItem,
            this.profileLicenseManagerToolStripMenuItem,
            this.updateBatteryProfiles,
            this.toolStripSeparator3,
            this.updateToolStripMenuItem,
            this.configureUpdateToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
            // 
            // uploadToManufacturerToolStripMenuItem
            // 
            this.uploadToManufacturerToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.Network_ConnectTo;
            this.uploadToManufacturerToolStripMenuItem.Name = "uploadToManufacturerToolStripMenuItem";
            resources.ApplyResources(this.uploadToManufacturerToolStripMenuItem, "uploadToManufacturerToolStripMenuItem");
            this.uploadToManufacturerToolStripMenuItem.Click += new System.EventHandler(this.tsbUploadToServer_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // administratorModeToolStripMenuItem
            // 
            this.administratorModeToolStripMenuItem.Name = "administratorModeToolStripMenuItem";
            resources.ApplyResources(this.administratorModeToolStripMenuItem, "administratorModeToolStripMenuItem");
            this.administratorModeToolStripMenuItem.Click += new System.EventHandler(this.administratorModeToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // manageBatteryProfilesToolStripMenuItem
            // 
            resources.ApplyResources(this.manageBatteryProfilesToolStripMenuItem, "manageBatteryProfilesToolStripMenuItem");
            this.manageBatteryProfilesToolStripMenuItem.Name = "manageBatteryProfilesToolStripMenuItem";
            this.manageBatteryProfilesToolStripMenuItem.Click += new System.EventHandler(this.manageBatteryProfilesToolStripMenuItem_Click);
            // 
            // toolStripMenuItemPreferences
            // 
            resources.ApplyResources(this.toolStripMenuItemPreferences, "toolStripMenuItemPreferences");
            this.toolStripMenuItemPreferences.Name = "toolStripMenuItemPreferences";
            this.toolStripMenuItemPreferences.Click += new System.EventHandler(this.toolStripMenuItemPreferences_Click);
            // 
            // companyLogoToolStripMenuItem
            // 
            this.companyLogoToolStripMenuItem.Name = "companyLogoToolStripMenuItem";
            resources.ApplyResources(this.companyLogoToolStripMenuItem, "companyLogoToolStripMenuItem");
            this.companyLogoToolStripMenuItem.Click += new System.EventHandler(this.companyLogoToolStripMenuItem_Click);
            // 
            // profileLicenseManagerToolStripMenuItem
            // 
            this.profileLicenseManagerToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.base_lock_32;
            this.profileLicenseManagerToolStripMenuItem.Name = "profileLicenseManagerToolStripMenuItem";
            resources.ApplyResources(this.profileLicenseManagerToolStripMenuItem, "profileLicenseManagerToolStripMenuItem");
            this.profileLicenseManagerToolStripMenuItem.Click += new System.EventHandler(this.profileLicenseManagerToolStripMenuItem_Click);
            // 
            // updateBatteryProfiles
            // 
            this.updateBatteryProfiles.Image = global::BelnoRo.Properties.Resources.RefreshDocViewHS;
            this.updateBatteryProfiles.Name = "updateBatteryProfiles";
            resources.ApplyResources(this.updateBatteryProfiles, "updateBatteryProfiles");
            this.updateBatteryProfiles.Click += new System.EventHandler(this.updateBatteryProfiles_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // updateToolStripMenuItem
            // 
            resources.ApplyResources(this.updateToolStripMenuItem, "updateToolStripMenuItem");
            this.updateToolStripMenuItem.Name = "updateToolStripMenuItem";
            this.updateToolStripMenuItem.Click += new System.EventHandler(this.updateToolStripMenuItem_Click);
            // 
            // configureUpdateToolStripMenuItem
            // 
            this.configureUpdateToolStripMenuItem.Name = "configureUpdateToolStripMenuItem";
            resources.ApplyResources(this.configureUpdateToolStripMenuItem, "configureUpdateToolStripMenuItem");
            this.configureUpdateToolStripMenuItem.Click += new System.EventHandler(this.configureUpdateToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.documentationToolStripMenuItem,
            this.questionsAndAnswersToolStripMenuItem,
            this.internalWebPageToolStripMenuItem,
            this.toolStripMenuItem3,
            this.supportToolStripMenuItem,
            this.toolStripMenuItem6,
            this.plugInsToolStripMenuItem,
            this.aboutBatteryAnalyserToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // documentationToolStripMenuItem
            // 
            resources.ApplyResources(this.documentationToolStripMenuItem, "documentationToolStripMenuItem");
            this.documentationToolStripMenuItem.Name = "documentationToolStripMenuItem";
            this.documentationToolStripMenuItem.Click += new System.EventHandler(this.documentationToolStripMenuItem_Click);
            // 
            // questionsAndAnswersToolStripMenuItem
            // 
            this.questionsAndAnswersToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.Help;
            this.questionsAndAnswersToolStripMenuItem.Name = "questionsAndAnswersToolStripMenuItem";
            resources.ApplyResources(this.questionsAndAnswersToolStripMenuItem, "questionsAndAnswersToolStripMenuItem");
            this.questionsAndAnswersToolStripMenuItem.Click += new System.EventHandler(this.faqToolStripMenuItem_Click);
            // 
            // internalWebPageToolStripMenuItem
            // 
            this.internalWebPageToolStripMenuItem.Image = global::BelnoRo.Properties.Resources.base_globe_32;
            this.internalWebPageToolStripMenuItem.Name = "internalWebPageToolStripMenuItem";
            resources.ApplyResources(this.internalWebPageToolStripMenuItem, "internalWebPageToolStripMenuItem");
            this.internalWebPageToolStripMenuItem.Click += new System.EventHandler(this.internalWebPageToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // supportToolStripMenuItem
            // 
            this.supportToolStripMenuItem.Name = "supportToolStripMenuItem";
            resources.ApplyResources(this.supportToolStripMenuItem, "supportToolStripMenuItem");
            this.supportToolStripMenuItem.Click += new System.EventHandler(this.supportToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // plugInsToolStripMenuItem
            // 
            this.plugInsToolStripMenuItem.Name = "plugInsToolStripMenuItem";
            resources.ApplyResources(this.plugInsToolStripMenuItem, "plugInsToolStripMenuItem");
            this.plugInsToolStripMenuItem.Click += new System.EventHandler(this.plugInsToolStripMenuItem_Click);
            // 
            // aboutBatteryAnalyserToolStripMenuItem
            // 
            this.aboutBatteryAnalyserToolStripMenuItem.Name = "aboutBatteryAnalyserToolStripMenuItem";
            resources.ApplyResources(this.aboutBatteryAnalyserToolStripMenuItem, "aboutBatteryAnalyserToolStripMenuItem");
            this.aboutBatteryAnalyserToolStripMenuItem.Click += new System.EventHandler(this.aboutBatteryAnalyserToolStripMenuItem_Click);
            // 
            // debugToolStripMenuItem
            // 
            this.debugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logWindowToolStripMenuItem,
            this.debugAllDevicesToolStripMenuItem,
            this.toggleToolStripMenuItem,
            this.sendErrorToolStripMenuItem,
            this.sendStateDoneToolStripMenuItem,
            this.generateTestExceptionToolStripMenuItem,
            this.forceStateTimeoutToolStripMenuItem});
            this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            resources.ApplyResources(this.debugToolStripMenuItem, "debugToolStripMenuItem");
            // 
            // logWindowToolStripMenuItem
            // 
            this.logWindowToolStripMenuItem.Name = "logWindowToolStripMenuItem";
            resources.ApplyResources(this.logWindowToolStripMenuItem, "logWindowToolStripMenuItem");
            this.logWindowToolStripMenuItem.Click += new System.EventHandler(this.logWindowToolStripMenuItem_Click);
            // 
            // debugAllDevicesToolStripMenuItem
            // 
            this.debugAllDevicesToolStripMenuItem.Name = "debugAllDevicesToolStripMenuItem";
            resources.ApplyResources(this.debugAllDevicesToolStripMenuItem, "debugAllDevicesToolStripMenuItem");
            this.debugAllDevicesToolStripMenuItem.Click += new System.EventHandler(this.debugAllDevicesToolStripMenuItem_Click);
            // 
            // toggleToolStripMenuItem
            // 
            this.toggleToolStripMenuItem.Name = "toggleToolStripMenuItem";
            resources.ApplyResources(this.toggleToolStripMenuItem, "toggleToolStripMenuItem");
            this.toggleToolStripMenuItem.Click += new System.EventHandler(this.toggleToolStripMenuItem_Click);
            // 
            // sendErrorToolStripMenuItem
            // 
            this.sendErrorToolStripMenuItem.Name = "sendErrorToolStripMenuItem";
            resources.ApplyResources(this.sendErrorToolStripMenuItem, "sendErrorToolStripMenuItem");
            this.sendErrorToolStripMenuItem.Click += new System.EventHandler(this.sendErrorToolStripMenuItem_Click);
            // 
            // sendStateDoneToolStripMenuItem
            // 
            this.sendStateDoneToolStripMenuItem.Name = "sendStateDoneToolStripMenuItem";
            resources.ApplyResources(this.sendStateDoneToolStripMenuItem, "sendStateDoneToolStripMenuItem");
            this.sendStateDoneToolStripMenuItem.Click += new System.EventHandler(this.sendStateDoneToolStripMenuItem_Click);
            // 
            // generateTestExceptionToolStripMenuItem
            // 
            this.generateTestExceptionToolStripMenuItem.Name = "generateTestExceptionToolStripMenuItem";
            resources.ApplyResources(this.generateTestExceptionToolStripMenuItem, "generateTestExceptionToolStripMenuItem");
            this.generateTestExceptionToolStripMenuItem.Click += new System.EventHandler(this.generateTestExceptionToolStripMenuItem_Click);
            // 
            // forceStateTimeoutToolStripMenuItem
            // 
            this.forceStateTimeoutToolStripMenuItem.Name = "forceStateTimeoutToolStripMenuItem";
            resources.ApplyResources(this.forceStateTimeoutToolStripMenuItem, "forceStateTimeoutToolStripMenuItem");
            this.forceStateTimeoutToolStripMenuItem.Click += new System.EventHandler(this.forceStateTimeoutToolStripMenuItem_Click);
            // 
            // crashAppToolStripMenuItem
            // 
            this.crashAppToolStripMenuItem.Name = "crashAppToolStripMenuItem";
            resources.ApplyResources(this.crashAppToolStripMenuItem, "crashAppToolStripMenuItem");
            this.crashAppToolStripMenuItem.Click += new System.EventHandler(this.crashAppToolStripMenuItem_Click);
            // 
            // toolStrip
            // 
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbToggleDevicePanel,
            this.toolStripSeparator10,
            this.newAnalysisToolStripButton,
            this.openToolStripButton,
            this.saveToolStripButton,
            this.savePDFToolStripButton,
            this.printToolStripButton,
            this.tsbUploadToServer,
            this.toolStripSeparator1,
            this.tsbAllMeasurements,
            this.toolStripBtnMngProfiles,
            this.toolStripBtnPreferences,
            this.toolStripSeparator2,
            this.welcomsPageToolStripButton,
            this.manualToolStripButton,
            this.toolStripButton1,
            this.tsbShowCurrentProfile});
            this.toolStrip.Name = "toolStrip";
            // 
            // tsbToggleDevicePanel
            // 
            this.tsbToggleDevicePanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.tsbToggleDevicePanel, "tsbToggleDevicePanel");
            this.tsbToggleDevicePanel.Name = "tsbToggleDevicePanel";
            this.tsbToggleDevicePanel.Click += new System.EventHandler(this.tsbToggleDevicePanel_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // newAnalysisToolStripButton
            // 
            this.newAnalysisToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.newAnalysisToolStripButton, "newAnalysisToolStripButton");
            this.newAnalysisToolStripButton.Name = "newAnalysisToolStripButton";
            this.newAnalysisToolStripButton.Click += new System.EventHandler(this.newToolStripButton_Click);
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.openToolStripButton, "openToolStripButton");
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Click += new System.EventHandler(this.OpenResultFileDialog);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.saveToolStripButton, "saveToolStripButton");
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // savePDFToolStripButton
            // 
            this.savePDFToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.savePDFToolStripButton, "savePDFToolStripButton");
            this.savePDFToolStripButton.Name = "savePDFToolStripButton";
            this.savePDFToolStripButton.Click += new System.EventHandler(this.savePDFToolStripButton_Click);
            // 
            // printToolStripButton
            // 
            this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.printToolStripButton, "printToolStripButton");
            this.printToolStripButton.Name = "printToolStripButton";
            this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
            // 
            // tsbUploadToServer
            // 
            this.tsbUploadToServer.Image = global::BelnoRo.Properties.Resources.Network_ConnectTo;
            resources.ApplyResources(this.tsbUploadToServer, "tsbUploadToServer");
            this.tsbUploadToServer.Name = "tsbUploadToServer";
            this.tsbUploadToServer.Click += new System.EventHandler(this.tsbUploadToServer_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbAllMeasurements
            // 
            this.tsbAllMeasurements.Image = global::BelnoRo.Properties.Resources.AllMeasurements;
            resources.ApplyResources(this.tsbAllMeasurements, "tsbAllMeasurements");
            this.tsbAllMeasurements.Name = "tsbAllMeasurements";
            this.tsbAllMeasurements.Click += new System.EventHandler(this.tsbAllMeasurements_Click);
            // 
            // toolStripBtnMngProfiles
            // 
            this.toolStripBtnMngProfiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripBtnMngProfiles, "toolStripBtnMngProfiles");
            this.toolStripBtnMngProfiles.Name = "toolStripBtnMngProfiles";
            this.toolStripBtnMngProfiles.Click += new System.EventHandler(this.toolStripBtnMngProfiles_Click);
            // 
            // toolStripBtnPreferences
            // 
            this.toolStripBtnPreferences.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripBtnPreferences, "toolStripBtnPreferences");
            this.toolStripBtnPreferences.Name = "toolStripBtnPreferences";
            this.toolStripBtnPreferences.Click += new System.EventHandler(this.toolStripBtnPreferences_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // welcomsPageToolStripButton
            // 
            this.welcomsPageToolStripButton.Image = global::BelnoRo.Properties.Resources.base_globe_32;
            resources.ApplyResources(this.welcomsPageToolStripButton, "welcomsPageToolStripButton");
            this.welcomsPageToolStripButton.Name = "welcomsPageToolStripButton";
            this.welcomsPageToolStripButton.Click += new System.EventHandler(this.welcomsPageToolStripButton_Click);
            // 
            // manualToolStripButton
            // 
            resources.ApplyResources(this.manualToolStripButton, "manualToolStripButton");
            this.manualToolStripButton.Name = "manualToolStripButton";
            this.manualToolStripButton.Click += new System.EventHandler(this.manualToolStripButton_Click);
            // 
            // toolStripButton1
            // 
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.faqToolStripButton_Click);
            // 
            // tsbShowCurrentProfile
            // 
            this.tsbShowCurrentProfile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbShowCurrentProfile.Image = global::BelnoRo.Properties.Resources.base_globe_32;
            resources.ApplyResources(this.tsbShowCurrentProfile, "tsbShowCurrentProfile");
            this.tsbShowCurrentProfile.Name = "tsbShowCurrentProfile";
            this.tsbShowCurrentProfile.Click += new System.EventHandler(this.tsbShowCurrentProfile_Click);
            // 
            // openResultDialog
            // 
            resources.ApplyResources(this.openResultDialog, "openResultDialog");
            // 
            // saveResultFileDialog
            // 
            resources.ApplyResources(this.saveResultFileDialog, "saveResultFileDialog");
            // 
            // openExampleDialog
            // 
            resources.ApplyResources(this.openExampleDialog, "openExampleDialog");
            // 
            // savePDFFileDialog
            // 
            resources.ApplyResources(this.savePDFFileDialog, "savePDFFileDialog");
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainerDevices);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.DoubleBuffered = true;
            this.Name = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.splitContainerDevices.Panel1.ResumeLayout(false);
            this.splitContainerDevices.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerDevices)).EndInit();
            this.splitContainerDevices.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.contextMenuStripDevices.ResumeLayout(false);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
