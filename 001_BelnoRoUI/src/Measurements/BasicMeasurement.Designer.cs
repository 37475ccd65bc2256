using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core.GUI;

namespace BelnoRo.UI.Measurements
{
    partial class BasicMeasurement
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicMeasurement));
            this.tbBatteryIdentification = new AsciiOnlyTextBox();
            this.lbBatteryIdentification = new System.Windows.Forms.Label();
            this.cbNominalVoltage = new System.Windows.Forms.ComboBox();
            this.lbNominalVoltage = new System.Windows.Forms.Label();
            this.numCapacity = new InvariantCultureNumericUpDown();
            this.lbCapacity = new System.Windows.Forms.Label();
            this.lbRechargeTo = new System.Windows.Forms.Label();
            this.numRechargeTo = new InvariantCultureNumericUpDown();
            this.gbDischargeParameters = new System.Windows.Forms.GroupBox();
            this.btHelp = new System.Windows.Forms.Button();
            this.lbEnergy = new System.Windows.Forms.Label();
            this.numEnergy = new InvariantCultureNumericUpDown();
            this.lbAutoCloseTimeout = new System.Windows.Forms.Label();
            this.btAdvancedParameters = new System.Windows.Forms.Button();
            this.btAdvancedScan = new System.Windows.Forms.Button();
            this.btStart = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btAddAdditionalInfo = new System.Windows.Forms.Button();
            this.simpleMeasurementProfileSelectionPanel1 = new SimpleMeasurementProfileSelectionPanel();
            this.timeoutTimer = new System.Windows.Forms.Timer(this.components);
            this.measurementModificationPanel = new BelnoRo.UI.Measurements.SwitchableMeasurementModificationPanel();
            ((System.ComponentModel.ISupportInitialize)(this.numCapacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRechargeTo)).BeginInit();
            this.gbDischargeParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numEnergy)).BeginInit();
            this.SuspendLayout();
            // 
            // tbBatteryIdentification
            // 
            resources.ApplyResources(this.tbBatteryIdentification, "tbBatteryIdentification");
            this.tbBatteryIdentification.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbBatteryIdentification.Name = "tbBatteryIdentification";
            // 
            // lbBatteryIdentification
            // 
            resources.ApplyResources(this.lbBatteryIdentification, "lbBatteryIdentification");
            this.lbBatteryIdentification.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbBatteryIdentification.Name = "lbBatteryIdentification";
            // 
            // cbNominalVoltage
            // 
            this.cbNominalVoltage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbNominalVoltage, "cbNominalVoltage");
            this.cbNominalVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbNominalVoltage.FormattingEnabled = true;
            this.cbNominalVoltage.Name = "cbNominalVoltage";
            this.cbNominalVoltage.SelectedIndexChanged += new System.EventHandler(this.cbNominalVoltage_SelectedIndexChanged);
            // 
            // lbNominalVoltage
            // 
            resources.ApplyResources(this.lbNominalVoltage, "lbNominalVoltage");
            this.lbNominalVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbNominalVoltage.Name = "lbNominalVoltage";
            // 
            // numCapacity
            // 
            resources.ApplyResources(this.numCapacity, "numCapacity");
            this.numCapacity.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numCapacity.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numCapacity.Name = "numCapacity";
            this.numCapacity.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numCapacity.ValueChanged += new System.EventHandler(this.numCapacity_ValueChanged);
            // 
            // lbCapacity
            // 
            resources.ApplyResources(this.lbCapacity, "lbCapacity");
            this.lbCapacity.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbCapacity.Name = "lbCapacity";
            // 
            // lbRechargeTo
            // 
            resources.ApplyResources(this.lbRechargeTo, "lbRechargeTo");
            this.lbRechargeTo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbRechargeTo.Name = "lbRechargeTo";
            // 
            // numRechargeTo
            // 
            resources.ApplyResources(this.numRechargeTo, "numRechargeTo");
            this.numRechargeTo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numRechargeTo.Name = "numRechargeTo";
            this.numRechargeTo.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // gbDischargeParameters
            // 
            resources.ApplyResources(this.gbDischargeParameters, "gbDischargeParameters");
            this.gbDischargeParameters.Controls.Add(this.btHelp);
            this.gbDischargeParameters.Controls.Add(this.lbEnergy);
            this.gbDischargeParameters.Controls.Add(this.numEnergy);
            this.gbDischargeParameters.Controls.Add(this.lbAutoCloseTimeout);
            this.gbDischargeParameters.Controls.Add(this.btAdvancedParameters);
            this.gbDischargeParameters.Controls.Add(this.btAdvancedScan);
            this.gbDischargeParameters.Controls.Add(this.tbBatteryIdentification);
            this.gbDischargeParameters.Controls.Add(this.numRechargeTo);
            this.gbDischargeParameters.Controls.Add(this.lbBatteryIdentification);
            this.gbDischargeParameters.Controls.Add(this.lbRechargeTo);
            this.gbDischargeParameters.Controls.Add(this.cbNominalVoltage);
            this.gbDischargeParameters.Controls.Add(this.lbCapacity);
            this.gbDischargeParameters.Controls.Add(this.lbNominalVoltage);
            this.gbDischargeParameters.Controls.Add(this.numCapacity);
            this.gbDischargeParameters.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbDischargeParameters.Name = "gbDischargeParameters";
            this.gbDischargeParameters.TabStop = false;
            // 
            // btHelp
            // 
            resources.ApplyResources(this.btHelp, "btHelp");
            this.btHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btHelp.Name = "btHelp";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // lbEnergy
            // 
            resources.ApplyResources(this.lbEnergy, "lbEnergy");
            this.lbEnergy.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbEnergy.Name = "lbEnergy";
            // 
            // numEnergy
            // 
            resources.ApplyResources(this.numEnergy, "numEnergy");
            this.numEnergy.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numEnergy.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numEnergy.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numEnergy.Name = "numEnergy";
            this.numEnergy.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numEnergy.ValueChanged += new System.EventHandler(this.numEnergy_ValueChanged);
            // 
            // lbAutoCloseTimeout
            // 
            resources.ApplyResources(this.lbAutoCloseTimeout, "lbAutoCloseTimeout");
            this.lbAutoCloseTimeout.ForeColor = System.Drawing.Color.Green;
            this.lbAutoCloseTimeout.Name = "lbAutoCloseTimeout";
            // 
            // btAdvancedParameters
            // 
            resources.ApplyResources(this.btAdvancedParameters, "btAdvancedParameters");
            // None (also btAdvancedScan): under Mono a button's DialogResult closes the dialog, and runs
            // the main form's FormClosed handler, before the Click handler sets the start action.
            this.btAdvancedParameters.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btAdvancedParameters.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btAdvancedParameters.Name = "btAdvancedParameters";
            this.btAdvancedParameters.UseVisualStyleBackColor = true;
            this.btAdvancedParameters.Click += new System.EventHandler(this.btAdvancedParameters_Click);
            // 
            // btAdvancedScan
            // 
            resources.ApplyResources(this.btAdvancedScan, "btAdvancedScan");
            this.btAdvancedScan.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btAdvancedScan.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btAdvancedScan.Name = "btAdvancedScan";
            this.btAdvancedScan.UseVisualStyleBackColor = true;
            this.btAdvancedScan.Click += new System.EventHandler(this.btAdvancedScan_Click);
            // 
            // btStart
            // 
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.Name = "btStart";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btAddAdditionalInfo
            // 
            resources.ApplyResources(this.btAddAdditionalInfo, "btAddAdditionalInfo");
            this.btAddAdditionalInfo.Name = "btAddAdditionalInfo";
            this.btAddAdditionalInfo.UseVisualStyleBackColor = true;
            this.btAddAdditionalInfo.Click += new System.EventHandler(this.btAddAdditionalInfo_Click);
            // 
            // simpleMeasurementProfileSelectionPanel1
            // 
            resources.ApplyResources(this.simpleMeasurementProfileSelectionPanel1, "simpleMeasurementProfileSelectionPanel1");
            this.simpleMeasurementProfileSelectionPanel1.Name = "simpleMeasurementProfileSelectionPanel1";
            this.simpleMeasurementProfileSelectionPanel1.SelectionCompleted += new System.Action<object, bool>(this.simpleMeasurementProfileSelectionPanel1_SelectionCompleted);
            this.simpleMeasurementProfileSelectionPanel1.StartRequestMade += new System.Action<object>(this.simpleMeasurementProfileSelectionPanel1_StartRequestMade);
            this.simpleMeasurementProfileSelectionPanel1.BatteryNotListedClicked += new System.EventHandler(this.simpleMeasurementProfileSelectionPanel1_BatteryNotListedClicked);
            // 
            // timeoutTimer
            // 
            this.timeoutTimer.Interval = 1000;
            this.timeoutTimer.Tick += new System.EventHandler(this.timeoutTimer_Tick);
            // 
            // measurementModificationPanel
            // 
            resources.ApplyResources(this.measurementModificationPanel, "measurementModificationPanel");
            this.measurementModificationPanel.CycleCount = 1;
            this.measurementModificationPanel.DoBMSTracking = false;
            this.measurementModificationPanel.DoDischarge = true;
            this.measurementModificationPanel.DoPreCharge = true;
            this.measurementModificationPanel.DoReCharge = true;
            this.measurementModificationPanel.HideBMSTracking = false;
            this.measurementModificationPanel.Name = "measurementModificationPanel";
            // 
            // BasicMeasurement
            // 
            this.AcceptButton = this.btStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.measurementModificationPanel);
            this.Controls.Add(this.simpleMeasurementProfileSelectionPanel1);
            this.Controls.Add(this.btAddAdditionalInfo);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.gbDischargeParameters);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BasicMeasurement";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.numCapacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRechargeTo)).EndInit();
            this.gbDischargeParameters.ResumeLayout(false);
            this.gbDischargeParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numEnergy)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private AsciiOnlyTextBox tbBatteryIdentification;
        private Label lbBatteryIdentification;
        private ComboBox cbNominalVoltage;
        private Label lbNominalVoltage;
        private InvariantCultureNumericUpDown numCapacity;
        private Label lbCapacity;
        private Label lbRechargeTo;
        private InvariantCultureNumericUpDown numRechargeTo;
        private GroupBox gbDischargeParameters;
        private Button btStart;
        private Button btCancel;
        private Button btAdvancedParameters;
        private Button btAdvancedScan;
        private Button btAddAdditionalInfo;
        private SimpleMeasurementProfileSelectionPanel simpleMeasurementProfileSelectionPanel1;
        private Label lbAutoCloseTimeout;
        private Timer timeoutTimer;
        private SwitchableMeasurementModificationPanel measurementModificationPanel;
        private Label lbEnergy;
        private InvariantCultureNumericUpDown numEnergy;
        private Button btHelp;
    }
}
