namespace BelnoRo.UI.Measurements
{
    partial class ScanDialog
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

        #region Windows-Form-Designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanDialog));
            this.lbBatterySerial = new System.Windows.Forms.Label();
            this.lbChargerSerial = new System.Windows.Forms.Label();
            this.tbBatterySerial = new BelnoRo.Core.GUI.AsciiOnlyTextBox();
            this.tbChargerSerial = new System.Windows.Forms.TextBox();
            this.btDone = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.tcSearchMethod = new System.Windows.Forms.TabControl();
            this.tpSearchByBarcode = new System.Windows.Forms.TabPage();
            this.simpleMeasurementScanSelectionPanel = new BelnoRo.UI.Measurements.SimpleMeasurementProfileSelectionPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtHelpBox1 = new System.Windows.Forms.TextBox();
            this.tpSearchByParameters = new System.Windows.Forms.TabPage();
            this.lbBatteryEnergySelect = new System.Windows.Forms.ListBox();
            this.lbRatedBatteryEnergy = new System.Windows.Forms.Label();
            this.simpleMeasurementParametersSelectionPanel = new BelnoRo.UI.Measurements.SimpleMeasurementProfileSelectionPanel();
            this.txtHelpBox3 = new System.Windows.Forms.TextBox();
            this.btClearParameters = new System.Windows.Forms.Button();
            this.lbBatteryVoltageSelect = new System.Windows.Forms.ListBox();
            this.lbBatteryCapacitySelect = new System.Windows.Forms.ListBox();
            this.lbRatedBatteryCapicity = new System.Windows.Forms.Label();
            this.lbNominalBatteryVoltage = new System.Windows.Forms.Label();
            this.lbDealerName = new System.Windows.Forms.Label();
            this.lbCustomerName = new System.Windows.Forms.Label();
            this.lbBikeName = new System.Windows.Forms.Label();
            this.lbManufacturingDate = new System.Windows.Forms.Label();
            this.dtpManufacturingDate = new System.Windows.Forms.DateTimePicker();
            this.btView = new System.Windows.Forms.Button();
            this.txtHelpBox2 = new System.Windows.Forms.TextBox();
            this.cbDealerName = new System.Windows.Forms.ComboBox();
            this.cbBike = new System.Windows.Forms.ComboBox();
            this.cbCustomerName = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btSimpleMode = new System.Windows.Forms.Button();
            this.btAddAdditionalInfo = new System.Windows.Forms.Button();
            this.measurementModificationPanel = new BelnoRo.UI.Measurements.SwitchableMeasurementModificationPanel();
            this.tcSearchMethod.SuspendLayout();
            this.tpSearchByBarcode.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tpSearchByParameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbBatterySerial
            // 
            resources.ApplyResources(this.lbBatterySerial, "lbBatterySerial");
            this.lbBatterySerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbBatterySerial.Name = "lbBatterySerial";
            // 
            // lbChargerSerial
            // 
            resources.ApplyResources(this.lbChargerSerial, "lbChargerSerial");
            this.lbChargerSerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbChargerSerial.Name = "lbChargerSerial";
            // 
            // tbBatterySerial
            // 
            resources.ApplyResources(this.tbBatterySerial, "tbBatterySerial");
            this.tbBatterySerial.Name = "tbBatterySerial";
            this.tbBatterySerial.TextChanged += new System.EventHandler(this.tbBatterySerial_TextChanged);
            this.tbBatterySerial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbBatterySerial_KeyPress);
            // 
            // tbChargerSerial
            // 
            resources.ApplyResources(this.tbChargerSerial, "tbChargerSerial");
            this.tbChargerSerial.Name = "tbChargerSerial";
            this.tbChargerSerial.TextChanged += new System.EventHandler(this.tbChargerSerial_TextChanged);
            this.tbChargerSerial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChargerSerial_KeyPress);
            // 
            // btDone
            // 
            resources.ApplyResources(this.btDone, "btDone");
            this.btDone.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btDone.Name = "btDone";
            this.btDone.UseVisualStyleBackColor = true;
            this.btDone.Click += new System.EventHandler(this.btDone_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // tcSearchMethod
            // 
            this.tcSearchMethod.Controls.Add(this.tpSearchByBarcode);
            this.tcSearchMethod.Controls.Add(this.tpSearchByParameters);
            resources.ApplyResources(this.tcSearchMethod, "tcSearchMethod");
            this.tcSearchMethod.Name = "tcSearchMethod";
            this.tcSearchMethod.SelectedIndex = 0;
            this.tcSearchMethod.SelectedIndexChanged += new System.EventHandler(this.tcSearchMethod_SelectedIndexChanged);
            // 
            // tpSearchByBarcode
            // 
            this.tpSearchByBarcode.BackColor = System.Drawing.Color.Transparent;
            this.tpSearchByBarcode.Controls.Add(this.simpleMeasurementScanSelectionPanel);
            this.tpSearchByBarcode.Controls.Add(this.groupBox1);
            this.tpSearchByBarcode.Controls.Add(this.txtHelpBox1);
            resources.ApplyResources(this.tpSearchByBarcode, "tpSearchByBarcode");
            this.tpSearchByBarcode.Name = "tpSearchByBarcode";
            // 
            // simpleMeasurementScanSelectionPanel
            // 
            resources.ApplyResources(this.simpleMeasurementScanSelectionPanel, "simpleMeasurementScanSelectionPanel");
            this.simpleMeasurementScanSelectionPanel.Name = "simpleMeasurementScanSelectionPanel";
            this.simpleMeasurementScanSelectionPanel.BatteryNotListedClicked += new System.EventHandler(this.simpleMeasurementScanSelectionPanel_BatteryNotListedClicked);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lbBatterySerial);
            this.groupBox1.Controls.Add(this.tbBatterySerial);
            this.groupBox1.Controls.Add(this.lbChargerSerial);
            this.groupBox1.Controls.Add(this.tbChargerSerial);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // txtHelpBox1
            // 
            this.txtHelpBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtHelpBox1, "txtHelpBox1");
            this.txtHelpBox1.Name = "txtHelpBox1";
            this.txtHelpBox1.ReadOnly = true;
            // 
            // tpSearchByParameters
            // 
            this.tpSearchByParameters.BackColor = System.Drawing.Color.Transparent;
            this.tpSearchByParameters.Controls.Add(this.lbBatteryEnergySelect);
            this.tpSearchByParameters.Controls.Add(this.lbRatedBatteryEnergy);
            this.tpSearchByParameters.Controls.Add(this.simpleMeasurementParametersSelectionPanel);
            this.tpSearchByParameters.Controls.Add(this.txtHelpBox3);
            this.tpSearchByParameters.Controls.Add(this.btClearParameters);
            this.tpSearchByParameters.Controls.Add(this.lbBatteryVoltageSelect);
            this.tpSearchByParameters.Controls.Add(this.lbBatteryCapacitySelect);
            this.tpSearchByParameters.Controls.Add(this.lbRatedBatteryCapicity);
            this.tpSearchByParameters.Controls.Add(this.lbNominalBatteryVoltage);
            resources.ApplyResources(this.tpSearchByParameters, "tpSearchByParameters");
            this.tpSearchByParameters.Name = "tpSearchByParameters";
            // 
            // lbBatteryEnergySelect
            // 
            this.lbBatteryEnergySelect.FormattingEnabled = true;
            resources.ApplyResources(this.lbBatteryEnergySelect, "lbBatteryEnergySelect");
            this.lbBatteryEnergySelect.Name = "lbBatteryEnergySelect";
            this.lbBatteryEnergySelect.SelectedIndexChanged += new System.EventHandler(this.lbBatteryEnergySelect_SelectedIndexChanged);
            // 
            // lbRatedBatteryEnergy
            // 
            resources.ApplyResources(this.lbRatedBatteryEnergy, "lbRatedBatteryEnergy");
            this.lbRatedBatteryEnergy.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbRatedBatteryEnergy.Name = "lbRatedBatteryEnergy";
            // 
            // simpleMeasurementParametersSelectionPanel
            // 
            resources.ApplyResources(this.simpleMeasurementParametersSelectionPanel, "simpleMeasurementParametersSelectionPanel");
            this.simpleMeasurementParametersSelectionPanel.Name = "simpleMeasurementParametersSelectionPanel";
            this.simpleMeasurementParametersSelectionPanel.BatteryNotListedClicked += new System.EventHandler(this.simpleMeasurementParametersSelectionPanel_BatteryNotListedClicked);
            // 
            // txtHelpBox3
            // 
            this.txtHelpBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtHelpBox3, "txtHelpBox3");
            this.txtHelpBox3.Name = "txtHelpBox3";
            this.txtHelpBox3.ReadOnly = true;
            // 
            // btClearParameters
            // 
            resources.ApplyResources(this.btClearParameters, "btClearParameters");
            this.btClearParameters.Name = "btClearParameters";
            this.btClearParameters.UseVisualStyleBackColor = true;
            this.btClearParameters.Click += new System.EventHandler(this.btClearParameters_Click);
            // 
            // lbBatteryVoltageSelect
            // 
            this.lbBatteryVoltageSelect.FormattingEnabled = true;
            resources.ApplyResources(this.lbBatteryVoltageSelect, "lbBatteryVoltageSelect");
            this.lbBatteryVoltageSelect.Name = "lbBatteryVoltageSelect";
            this.lbBatteryVoltageSelect.SelectedIndexChanged += new System.EventHandler(this.lbBatteryVoltageSelect_SelectedIndexChanged);
            // 
            // lbBatteryCapacitySelect
            // 
            this.lbBatteryCapacitySelect.FormattingEnabled = true;
            resources.ApplyResources(this.lbBatteryCapacitySelect, "lbBatteryCapacitySelect");
            this.lbBatteryCapacitySelect.Name = "lbBatteryCapacitySelect";
            this.lbBatteryCapacitySelect.SelectedIndexChanged += new System.EventHandler(this.lbBatteryCapicitySelect_SelectedIndexChanged);
            // 
            // lbRatedBatteryCapicity
            // 
            resources.ApplyResources(this.lbRatedBatteryCapicity, "lbRatedBatteryCapicity");
            this.lbRatedBatteryCapicity.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbRatedBatteryCapicity.Name = "lbRatedBatteryCapicity";
            // 
            // lbNominalBatteryVoltage
            // 
            resources.ApplyResources(this.lbNominalBatteryVoltage, "lbNominalBatteryVoltage");
            this.lbNominalBatteryVoltage.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbNominalBatteryVoltage.Name = "lbNominalBatteryVoltage";
            // 
            // lbDealerName
            //
            resources.ApplyResources(this.lbDealerName, "lbDealerName");
            this.lbDealerName.Name = "lbDealerName";
            //
            // lbCustomerName
            //
            resources.ApplyResources(this.lbCustomerName, "lbCustomerName");
            this.lbCustomerName.Name = "lbCustomerName";
            //
            // lbBikeName
            //
            resources.ApplyResources(this.lbBikeName, "lbBikeName");
            this.lbBikeName.Name = "lbBikeName";
            //
            // lbManufacturingDate
            //
            resources.ApplyResources(this.lbManufacturingDate, "lbManufacturingDate");
            this.lbManufacturingDate.Name = "lbManufacturingDate";
            // 
            // dtpManufacturingDate
            // 
            resources.ApplyResources(this.dtpManufacturingDate, "dtpManufacturingDate");
            this.dtpManufacturingDate.Name = "dtpManufacturingDate";
            // 
            // btView
            // 
            resources.ApplyResources(this.btView, "btView");
            this.btView.Name = "btView";
            this.btView.UseVisualStyleBackColor = true;
            this.btView.Click += new System.EventHandler(this.btView_Click);
            // 
            // txtHelpBox2
            // 
            resources.ApplyResources(this.txtHelpBox2, "txtHelpBox2");
            this.txtHelpBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtHelpBox2.Name = "txtHelpBox2";
            this.txtHelpBox2.ReadOnly = true;
            // 
            // cbDealerName
            // 
            this.cbDealerName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbDealerName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.cbDealerName.FormattingEnabled = true;
            resources.ApplyResources(this.cbDealerName, "cbDealerName");
            this.cbDealerName.Name = "cbDealerName";
            this.toolTip1.SetToolTip(this.cbDealerName, resources.GetString("cbDealerName.ToolTip"));
            this.cbDealerName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbDealerName_KeyUp);
            // 
            // cbBike
            // 
            this.cbBike.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cbBike.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.cbBike.FormattingEnabled = true;
            resources.ApplyResources(this.cbBike, "cbBike");
            this.cbBike.Name = "cbBike";
            this.toolTip1.SetToolTip(this.cbBike, resources.GetString("cbBike.ToolTip"));
            this.cbBike.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbBike_KeyUp);
            // 
            // cbCustomerName
            // 
            this.cbCustomerName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cbCustomerName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.cbCustomerName.FormattingEnabled = true;
            resources.ApplyResources(this.cbCustomerName, "cbCustomerName");
            this.cbCustomerName.Name = "cbCustomerName";
            this.toolTip1.SetToolTip(this.cbCustomerName, resources.GetString("cbCustomerName.ToolTip"));
            this.cbCustomerName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbCustomerName_KeyUp);
            // 
            // btSimpleMode
            // 
            resources.ApplyResources(this.btSimpleMode, "btSimpleMode");
            this.btSimpleMode.Name = "btSimpleMode";
            this.btSimpleMode.UseVisualStyleBackColor = true;
            this.btSimpleMode.Click += new System.EventHandler(this.btSimpleMode_Click);
            // 
            // btAddAdditionalInfo
            // 
            resources.ApplyResources(this.btAddAdditionalInfo, "btAddAdditionalInfo");
            this.btAddAdditionalInfo.Name = "btAddAdditionalInfo";
            this.btAddAdditionalInfo.UseVisualStyleBackColor = true;
            this.btAddAdditionalInfo.Click += new System.EventHandler(this.btAddAdditionalInfo_Click);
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
            // ScanDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.measurementModificationPanel);
            this.Controls.Add(this.btAddAdditionalInfo);
            this.Controls.Add(this.btSimpleMode);
            this.Controls.Add(this.cbCustomerName);
            this.Controls.Add(this.cbBike);
            this.Controls.Add(this.cbDealerName);
            this.Controls.Add(this.txtHelpBox2);
            this.Controls.Add(this.btView);
            this.Controls.Add(this.dtpManufacturingDate);
            this.Controls.Add(this.lbManufacturingDate);
            this.Controls.Add(this.lbBikeName);
            this.Controls.Add(this.lbCustomerName);
            this.Controls.Add(this.lbDealerName);
            this.Controls.Add(this.tcSearchMethod);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btDone);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScanDialog";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.ScanDialog_Shown);
            this.tcSearchMethod.ResumeLayout(false);
            this.tpSearchByBarcode.ResumeLayout(false);
            this.tpSearchByBarcode.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tpSearchByParameters.ResumeLayout(false);
            this.tpSearchByParameters.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbBatterySerial;
        private System.Windows.Forms.Label lbChargerSerial;
        private Core.GUI.AsciiOnlyTextBox tbBatterySerial;
        private System.Windows.Forms.TextBox tbChargerSerial;
        private System.Windows.Forms.Button btDone;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TabControl tcSearchMethod;
        private System.Windows.Forms.TabPage tpSearchByBarcode;
        private System.Windows.Forms.TabPage tpSearchByParameters;
        private System.Windows.Forms.Label lbRatedBatteryCapicity;
        private System.Windows.Forms.Label lbNominalBatteryVoltage;
        private System.Windows.Forms.Label lbDealerName;
        private System.Windows.Forms.Label lbCustomerName;
        private System.Windows.Forms.Label lbBikeName;
        private System.Windows.Forms.Label lbManufacturingDate;
        private System.Windows.Forms.DateTimePicker dtpManufacturingDate;
        private System.Windows.Forms.ListBox lbBatteryVoltageSelect;
        private System.Windows.Forms.ListBox lbBatteryCapacitySelect;
        private System.Windows.Forms.Button btClearParameters;
        private System.Windows.Forms.Button btView;
        private System.Windows.Forms.TextBox txtHelpBox1;
        private System.Windows.Forms.TextBox txtHelpBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtHelpBox3;
        private System.Windows.Forms.ComboBox cbDealerName;
        private System.Windows.Forms.ComboBox cbBike;
        private System.Windows.Forms.ComboBox cbCustomerName;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btSimpleMode;
        private System.Windows.Forms.Button btAddAdditionalInfo;
        private SimpleMeasurementProfileSelectionPanel simpleMeasurementParametersSelectionPanel;
        private SimpleMeasurementProfileSelectionPanel simpleMeasurementScanSelectionPanel;
        private SwitchableMeasurementModificationPanel measurementModificationPanel;
        private System.Windows.Forms.ListBox lbBatteryEnergySelect;
        private System.Windows.Forms.Label lbRatedBatteryEnergy;

        #region IMeasurementStartForm implementation

        event System.Windows.Forms.FormClosedEventHandler IMeasurementStartForm.FormClosed
        {
            add { FormClosed += value; }
            remove { FormClosed -= value; }
        }

        System.Windows.Forms.DialogResult IMeasurementStartForm.ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            return ShowDialog(owner);
        }

        void IMeasurementStartForm.Close()
        {
            this.Close();
        }

        bool IMeasurementStartForm.IsDisposed
        {
            get { return IsDisposed; }
        }

        #endregion
    }
}
