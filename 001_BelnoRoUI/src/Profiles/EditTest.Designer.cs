namespace BelnoRo.UI.Profiles
{
    partial class EditTest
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTest));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gbApplication = new System.Windows.Forms.GroupBox();
            this.cbEnableChargeCurrentRelay = new System.Windows.Forms.CheckBox();
            this.dataSourceApplication = new System.Windows.Forms.BindingSource(this.components);
            this.cbReadBMSEventLog = new System.Windows.Forms.CheckBox();
            this.cbTrackBMSData = new System.Windows.Forms.CheckBox();
            this.lbPreChargeLevel = new System.Windows.Forms.Label();
            this.numPreChargePercentage = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.lbMinutes = new System.Windows.Forms.Label();
            this.numPauseBetweenDischargeAndCharge = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.lbBreakBetweenDischargeAndCharge = new System.Windows.Forms.Label();
            this.chPrintReportAutomatically = new System.Windows.Forms.CheckBox();
            this.lbPostCharging = new System.Windows.Forms.Label();
            this.tbApplicationName = new System.Windows.Forms.TextBox();
            this.numChargePercentage = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.cbAnalysisRepeats = new System.Windows.Forms.CheckBox();
            this.numAnalysisCount = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.lbApplicationName = new System.Windows.Forms.Label();
            this.gbDischargeSteps = new System.Windows.Forms.GroupBox();
            this.cbLoopMeasurementSteps = new System.Windows.Forms.CheckBox();
            this.btnMoveMeasurePointDown = new System.Windows.Forms.Button();
            this.btnMoveMeasurePointUp = new System.Windows.Forms.Button();
            this.btnRemoveMeasurement = new System.Windows.Forms.Button();
            this.btnAddMeasurement = new System.Windows.Forms.Button();
            this.lbMeasurementPlugins = new System.Windows.Forms.ListBox();
            this.dgvDischargeSteps = new System.Windows.Forms.DataGridView();
            this.cbDischarge = new System.Windows.Forms.CheckBox();
            this.cbPreCharging = new System.Windows.Forms.CheckBox();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.toolTipEditApplication = new System.Windows.Forms.ToolTip(this.components);
            this.gbApplication.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSourceApplication)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPreChargePercentage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPauseBetweenDischargeAndCharge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numChargePercentage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAnalysisCount)).BeginInit();
            this.gbDischargeSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDischargeSteps)).BeginInit();
            this.SuspendLayout();
            // 
            // gbApplication
            // 
            resources.ApplyResources(this.gbApplication, "gbApplication");
            this.gbApplication.Controls.Add(this.cbEnableChargeCurrentRelay);
            this.gbApplication.Controls.Add(this.cbReadBMSEventLog);
            this.gbApplication.Controls.Add(this.cbTrackBMSData);
            this.gbApplication.Controls.Add(this.lbPreChargeLevel);
            this.gbApplication.Controls.Add(this.numPreChargePercentage);
            this.gbApplication.Controls.Add(this.lbMinutes);
            this.gbApplication.Controls.Add(this.numPauseBetweenDischargeAndCharge);
            this.gbApplication.Controls.Add(this.lbBreakBetweenDischargeAndCharge);
            this.gbApplication.Controls.Add(this.chPrintReportAutomatically);
            this.gbApplication.Controls.Add(this.lbPostCharging);
            this.gbApplication.Controls.Add(this.tbApplicationName);
            this.gbApplication.Controls.Add(this.numChargePercentage);
            this.gbApplication.Controls.Add(this.cbAnalysisRepeats);
            this.gbApplication.Controls.Add(this.numAnalysisCount);
            this.gbApplication.Controls.Add(this.lbApplicationName);
            this.gbApplication.Controls.Add(this.gbDischargeSteps);
            this.gbApplication.Controls.Add(this.cbDischarge);
            this.gbApplication.Controls.Add(this.cbPreCharging);
            this.gbApplication.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbApplication.Name = "gbApplication";
            this.gbApplication.TabStop = false;
            // 
            // cbEnableChargeCurrentRelay
            // 
            resources.ApplyResources(this.cbEnableChargeCurrentRelay, "cbEnableChargeCurrentRelay");
            this.cbEnableChargeCurrentRelay.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceApplication, "MeasureChargeCurrent", true));
            this.cbEnableChargeCurrentRelay.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbEnableChargeCurrentRelay.Name = "cbEnableChargeCurrentRelay";
            this.cbEnableChargeCurrentRelay.UseVisualStyleBackColor = true;
            // 
            // dataSourceApplication
            // 
            this.dataSourceApplication.DataSource = typeof(BelnoRo.Logic.Data.MeasurementParameters);
            // 
            // cbReadBMSEventLog
            // 
            resources.ApplyResources(this.cbReadBMSEventLog, "cbReadBMSEventLog");
            this.cbReadBMSEventLog.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceApplication, "MustReadBMSLog", true));
            this.cbReadBMSEventLog.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbReadBMSEventLog.Name = "cbReadBMSEventLog";
            this.cbReadBMSEventLog.UseVisualStyleBackColor = true;
            // 
            // cbTrackBMSData
            // 
            resources.ApplyResources(this.cbTrackBMSData, "cbTrackBMSData");
            this.cbTrackBMSData.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceApplication, "TrackBatteryBMS", true));
            this.cbTrackBMSData.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbTrackBMSData.Name = "cbTrackBMSData";
            this.cbTrackBMSData.UseVisualStyleBackColor = true;
            // 
            // lbPreChargeLevel
            // 
            resources.ApplyResources(this.lbPreChargeLevel, "lbPreChargeLevel");
            this.lbPreChargeLevel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbPreChargeLevel.Name = "lbPreChargeLevel";
            // 
            // numPreChargePercentage
            // 
            this.numPreChargePercentage.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceApplication, "PreChargePercentage", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numPreChargePercentage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numPreChargePercentage, "numPreChargePercentage");
            this.numPreChargePercentage.Name = "numPreChargePercentage";
            this.numPreChargePercentage.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // lbMinutes
            // 
            resources.ApplyResources(this.lbMinutes, "lbMinutes");
            this.lbMinutes.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbMinutes.Name = "lbMinutes";
            // 
            // numPauseBetweenDischargeAndCharge
            // 
            this.numPauseBetweenDischargeAndCharge.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceApplication, "PauseBetweenDischargeAndCharge", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numPauseBetweenDischargeAndCharge.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numPauseBetweenDischargeAndCharge, "numPauseBetweenDischargeAndCharge");
            this.numPauseBetweenDischargeAndCharge.Maximum = new decimal(new int[] {
            6000,
            0,
            0,
            0});
            this.numPauseBetweenDischargeAndCharge.Name = "numPauseBetweenDischargeAndCharge";
            this.toolTipEditApplication.SetToolTip(this.numPauseBetweenDischargeAndCharge, resources.GetString("numPauseBetweenDischargeAndCharge.ToolTip"));
            this.numPauseBetweenDischargeAndCharge.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // lbBreakBetweenDischargeAndCharge
            // 
            resources.ApplyResources(this.lbBreakBetweenDischargeAndCharge, "lbBreakBetweenDischargeAndCharge");
            this.lbBreakBetweenDischargeAndCharge.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbBreakBetweenDischargeAndCharge.Name = "lbBreakBetweenDischargeAndCharge";
            // 
            // chPrintReportAutomatically
            // 
            resources.ApplyResources(this.chPrintReportAutomatically, "chPrintReportAutomatically");
            this.chPrintReportAutomatically.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceApplication, "PrintReportAutomatically", true));
            this.chPrintReportAutomatically.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chPrintReportAutomatically.Name = "chPrintReportAutomatically";
            this.toolTipEditApplication.SetToolTip(this.chPrintReportAutomatically, resources.GetString("chPrintReportAutomatically.ToolTip"));
            this.chPrintReportAutomatically.UseVisualStyleBackColor = true;
            // 
            // lbPostCharging
            // 
            resources.ApplyResources(this.lbPostCharging, "lbPostCharging");
            this.lbPostCharging.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbPostCharging.Name = "lbPostCharging";
            // 
            // tbApplicationName
            // 
            this.tbApplicationName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataSourceApplication, "Name", true));
            resources.ApplyResources(this.tbApplicationName, "tbApplicationName");
            this.tbApplicationName.Name = "tbApplicationName";
            this.tbApplicationName.ReadOnly = true;
            // 
            // numChargePercentage
            // 
            this.numChargePercentage.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceApplication, "ReChargePercentage", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numChargePercentage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numChargePercentage, "numChargePercentage");
            this.numChargePercentage.Name = "numChargePercentage";
            this.numChargePercentage.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // cbAnalysisRepeats
            // 
            resources.ApplyResources(this.cbAnalysisRepeats, "cbAnalysisRepeats");
            this.cbAnalysisRepeats.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbAnalysisRepeats.Name = "cbAnalysisRepeats";
            this.toolTipEditApplication.SetToolTip(this.cbAnalysisRepeats, resources.GetString("cbAnalysisRepeats.ToolTip"));
            this.cbAnalysisRepeats.UseVisualStyleBackColor = true;
            this.cbAnalysisRepeats.CheckedChanged += new System.EventHandler(this.cbAnalysisRepeats_CheckedChanged);
            // 
            // numAnalysisCount
            // 
            resources.ApplyResources(this.numAnalysisCount, "numAnalysisCount");
            this.numAnalysisCount.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numAnalysisCount.Maximum = new decimal(new int[] {
            1661992959,
            1808227885,
            5,
            0});
            this.numAnalysisCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAnalysisCount.Name = "numAnalysisCount";
            this.toolTipEditApplication.SetToolTip(this.numAnalysisCount, resources.GetString("numAnalysisCount.ToolTip"));
            this.numAnalysisCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbApplicationName
            // 
            resources.ApplyResources(this.lbApplicationName, "lbApplicationName");
            this.lbApplicationName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbApplicationName.Name = "lbApplicationName";
            // 
            // gbDischargeSteps
            // 
            resources.ApplyResources(this.gbDischargeSteps, "gbDischargeSteps");
            this.gbDischargeSteps.Controls.Add(this.cbLoopMeasurementSteps);
            this.gbDischargeSteps.Controls.Add(this.btnMoveMeasurePointDown);
            this.gbDischargeSteps.Controls.Add(this.btnMoveMeasurePointUp);
            this.gbDischargeSteps.Controls.Add(this.btnRemoveMeasurement);
            this.gbDischargeSteps.Controls.Add(this.btnAddMeasurement);
            this.gbDischargeSteps.Controls.Add(this.lbMeasurementPlugins);
            this.gbDischargeSteps.Controls.Add(this.dgvDischargeSteps);
            this.gbDischargeSteps.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbDischargeSteps.Name = "gbDischargeSteps";
            this.gbDischargeSteps.TabStop = false;
            // 
            // cbLoopMeasurementSteps
            // 
            resources.ApplyResources(this.cbLoopMeasurementSteps, "cbLoopMeasurementSteps");
            this.cbLoopMeasurementSteps.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceApplication, "LoopMeasurmentSteps", true));
            this.cbLoopMeasurementSteps.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbLoopMeasurementSteps.Name = "cbLoopMeasurementSteps";
            this.toolTipEditApplication.SetToolTip(this.cbLoopMeasurementSteps, resources.GetString("cbLoopMeasurementSteps.ToolTip"));
            this.cbLoopMeasurementSteps.UseVisualStyleBackColor = true;
            // 
            // btnMoveMeasurePointDown
            // 
            resources.ApplyResources(this.btnMoveMeasurePointDown, "btnMoveMeasurePointDown");
            this.btnMoveMeasurePointDown.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnMoveMeasurePointDown.Name = "btnMoveMeasurePointDown";
            this.toolTipEditApplication.SetToolTip(this.btnMoveMeasurePointDown, resources.GetString("btnMoveMeasurePointDown.ToolTip"));
            this.btnMoveMeasurePointDown.UseVisualStyleBackColor = true;
            this.btnMoveMeasurePointDown.Click += new System.EventHandler(this.btnMoveMeasurePointDown_Click);
            // 
            // btnMoveMeasurePointUp
            // 
            resources.ApplyResources(this.btnMoveMeasurePointUp, "btnMoveMeasurePointUp");
            this.btnMoveMeasurePointUp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnMoveMeasurePointUp.Name = "btnMoveMeasurePointUp";
            this.toolTipEditApplication.SetToolTip(this.btnMoveMeasurePointUp, resources.GetString("btnMoveMeasurePointUp.ToolTip"));
            this.btnMoveMeasurePointUp.UseVisualStyleBackColor = true;
            this.btnMoveMeasurePointUp.Click += new System.EventHandler(this.btnMoveMeasurePointUp_Click);
            // 
            // btnRemoveMeasurement
            // 
            resources.ApplyResources(this.btnRemoveMeasurement, "btnRemoveMeasurement");
            this.btnRemoveMeasurement.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRemoveMeasurement.Name = "btnRemoveMeasurement";
            this.toolTipEditApplication.SetToolTip(this.btnRemoveMeasurement, resources.GetString("btnRemoveMeasurement.ToolTip"));
            this.btnRemoveMeasurement.UseVisualStyleBackColor = true;
            this.btnRemoveMeasurement.Click += new System.EventHandler(this.btnRemoveMeasurement_Click);
            // 
            // btnAddMeasurement
            // 
            resources.ApplyResources(this.btnAddMeasurement, "btnAddMeasurement");
            this.btnAddMeasurement.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAddMeasurement.Name = "btnAddMeasurement";
            this.toolTipEditApplication.SetToolTip(this.btnAddMeasurement, resources.GetString("btnAddMeasurement.ToolTip"));
            this.btnAddMeasurement.UseVisualStyleBackColor = true;
            this.btnAddMeasurement.Click += new System.EventHandler(this.btnAddMeasurement_Click);
            // 
            // lbMeasurementPlugins
            // 
            this.lbMeasurementPlugins.FormattingEnabled = true;
            resources.ApplyResources(this.lbMeasurementPlugins, "lbMeasurementPlugins");
            this.lbMeasurementPlugins.Name = "lbMeasurementPlugins";
            this.toolTipEditApplication.SetToolTip(this.lbMeasurementPlugins, resources.GetString("lbMeasurementPlugins.ToolTip"));
            this.lbMeasurementPlugins.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbMeasurementPlugins_MouseDoubleClick);
            // 
            // dgvDischargeSteps
            // 
            this.dgvDischargeSteps.AllowUserToAddRows = false;
            this.dgvDischargeSteps.AllowUserToDeleteRows = false;
            this.dgvDischargeSteps.AllowUserToOrderColumns = true;
            this.dgvDischargeSteps.AllowUserToResizeColumns = false;
            this.dgvDischargeSteps.AllowUserToResizeRows = false;
            this.dgvDischargeSteps.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDischargeSteps.BackgroundColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvDischargeSteps.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvDischargeSteps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.HotTrack;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvDischargeSteps.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvDischargeSteps.GridColor = System.Drawing.SystemColors.ActiveBorder;
            resources.ApplyResources(this.dgvDischargeSteps, "dgvDischargeSteps");
            this.dgvDischargeSteps.MultiSelect = false;
            this.dgvDischargeSteps.Name = "dgvDischargeSteps";
            this.dgvDischargeSteps.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvDischargeSteps.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgvDischargeSteps.RowHeadersVisible = false;
            this.dgvDischargeSteps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDischargeSteps.ShowEditingIcon = false;
            this.toolTipEditApplication.SetToolTip(this.dgvDischargeSteps, resources.GetString("dgvDischargeSteps.ToolTip"));
            this.dgvDischargeSteps.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDischargeSteps_CellDoubleClick);
            this.dgvDischargeSteps.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvDischargeSteps_RowsAdded);
            this.dgvDischargeSteps.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvDischargeSteps_RowsRemoved);
            // 
            // cbDischarge
            // 
            resources.ApplyResources(this.cbDischarge, "cbDischarge");
            this.cbDischarge.Checked = true;
            this.cbDischarge.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDischarge.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbDischarge.Name = "cbDischarge";
            this.toolTipEditApplication.SetToolTip(this.cbDischarge, resources.GetString("cbDischarge.ToolTip"));
            this.cbDischarge.UseVisualStyleBackColor = true;
            // 
            // cbPreCharging
            // 
            resources.ApplyResources(this.cbPreCharging, "cbPreCharging");
            this.cbPreCharging.Checked = true;
            this.cbPreCharging.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbPreCharging.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbPreCharging.Name = "cbPreCharging";
            this.toolTipEditApplication.SetToolTip(this.cbPreCharging, resources.GetString("cbPreCharging.ToolTip"));
            this.cbPreCharging.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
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
            // EditTest
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.gbApplication);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditTest";
            this.ShowInTaskbar = false;
            this.gbApplication.ResumeLayout(false);
            this.gbApplication.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSourceApplication)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPreChargePercentage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPauseBetweenDischargeAndCharge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numChargePercentage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAnalysisCount)).EndInit();
            this.gbDischargeSteps.ResumeLayout(false);
            this.gbDischargeSteps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDischargeSteps)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbApplication;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numChargePercentage;
        private System.Windows.Forms.CheckBox cbAnalysisRepeats;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numAnalysisCount;
        private System.Windows.Forms.Label lbApplicationName;
        private System.Windows.Forms.GroupBox gbDischargeSteps;
        private System.Windows.Forms.Button btnMoveMeasurePointDown;
        private System.Windows.Forms.Button btnMoveMeasurePointUp;
        private System.Windows.Forms.Button btnRemoveMeasurement;
        private System.Windows.Forms.Button btnAddMeasurement;
        private System.Windows.Forms.ListBox lbMeasurementPlugins;
        private System.Windows.Forms.DataGridView dgvDischargeSteps;
        private System.Windows.Forms.CheckBox cbDischarge;
        private System.Windows.Forms.CheckBox cbPreCharging;
        private System.Windows.Forms.TextBox tbApplicationName;
        private System.Windows.Forms.CheckBox cbLoopMeasurementSteps;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.BindingSource dataSourceApplication;
        private System.Windows.Forms.Label lbPostCharging;
        private System.Windows.Forms.CheckBox chPrintReportAutomatically;
        private System.Windows.Forms.Label lbMinutes;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numPauseBetweenDischargeAndCharge;
        private System.Windows.Forms.Label lbBreakBetweenDischargeAndCharge;
        private System.Windows.Forms.ToolTip toolTipEditApplication;
        private System.Windows.Forms.CheckBox cbTrackBMSData;
        private System.Windows.Forms.Label lbPreChargeLevel;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numPreChargePercentage;
        private System.Windows.Forms.CheckBox cbReadBMSEventLog;
        private System.Windows.Forms.CheckBox cbEnableChargeCurrentRelay;
    }
}
