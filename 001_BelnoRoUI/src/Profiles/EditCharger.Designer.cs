namespace BelnoRo.UI.Profiles
{
    partial class EditCharger
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCharger));
            this.gbChargerSpecifications = new System.Windows.Forms.GroupBox();
            this.dataSourceCharger = new System.Windows.Forms.BindingSource(this.components);
            this.numEndOfChargeVoltage = new BelnoRo.Core.GUI.NumericUpDownEx();
            this.lbResultingEndOfChargeVoltage = new System.Windows.Forms.Label();
            this.cbBatteryHasIntegradedCharger = new System.Windows.Forms.CheckBox();
            this.cbMaxiumChargeTime = new System.Windows.Forms.CheckBox();
            this.mtbMaxiumChargeDuration = new System.Windows.Forms.MaskedTextBox();
            this.tbChargeModelName = new System.Windows.Forms.TextBox();
            this.numNominalCurrentTolerance = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.lbNominalCurrentTolerance = new System.Windows.Forms.Label();
            this.numOutputVoltageTolerance = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.numOutputVoltage = new BelnoRo.Core.GUI.NumericUpDownEx();
            this.lbOutputVoltageTolerance = new System.Windows.Forms.Label();
            this.lbOutputVoltage = new System.Windows.Forms.Label();
            this.lbChargerModel = new System.Windows.Forms.Label();
            this.tbChargerBarcodeMatch = new System.Windows.Forms.TextBox();
            this.lbChargerBarcodeMatch = new System.Windows.Forms.Label();
            this.numNominalCurrent = new BelnoRo.Core.GUI.NumericUpDownEx();
            this.numNominalChargerVoltage = new BelnoRo.Core.GUI.NumericUpDownEx();
            this.lbNominalChargerVoltage = new System.Windows.Forms.Label();
            this.lbNominalCurrent = new System.Windows.Forms.Label();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.gbChargerPicture = new System.Windows.Forms.GroupBox();
            this.btRemoveImage = new System.Windows.Forms.Button();
            this.btAddImage = new System.Windows.Forms.Button();
            this.toolTipEditCharger = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.gbChargerSpecifications.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSourceCharger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEndOfChargeVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNominalCurrentTolerance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOutputVoltageTolerance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOutputVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNominalCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNominalChargerVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gbChargerPicture.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbChargerSpecifications
            // 
            resources.ApplyResources(this.gbChargerSpecifications, "gbChargerSpecifications");
            this.gbChargerSpecifications.Controls.Add(this.numEndOfChargeVoltage);
            this.gbChargerSpecifications.Controls.Add(this.lbResultingEndOfChargeVoltage);
            this.gbChargerSpecifications.Controls.Add(this.cbBatteryHasIntegradedCharger);
            this.gbChargerSpecifications.Controls.Add(this.cbMaxiumChargeTime);
            this.gbChargerSpecifications.Controls.Add(this.mtbMaxiumChargeDuration);
            this.gbChargerSpecifications.Controls.Add(this.tbChargeModelName);
            this.gbChargerSpecifications.Controls.Add(this.numNominalCurrentTolerance);
            this.gbChargerSpecifications.Controls.Add(this.lbNominalCurrentTolerance);
            this.gbChargerSpecifications.Controls.Add(this.numOutputVoltageTolerance);
            this.gbChargerSpecifications.Controls.Add(this.numOutputVoltage);
            this.gbChargerSpecifications.Controls.Add(this.lbOutputVoltageTolerance);
            this.gbChargerSpecifications.Controls.Add(this.lbOutputVoltage);
            this.gbChargerSpecifications.Controls.Add(this.lbChargerModel);
            this.gbChargerSpecifications.Controls.Add(this.tbChargerBarcodeMatch);
            this.gbChargerSpecifications.Controls.Add(this.lbChargerBarcodeMatch);
            this.gbChargerSpecifications.Controls.Add(this.numNominalCurrent);
            this.gbChargerSpecifications.Controls.Add(this.numNominalChargerVoltage);
            this.gbChargerSpecifications.Controls.Add(this.lbNominalChargerVoltage);
            this.gbChargerSpecifications.Controls.Add(this.lbNominalCurrent);
            this.gbChargerSpecifications.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbChargerSpecifications.Name = "gbChargerSpecifications";
            this.gbChargerSpecifications.TabStop = false;
            // 
            // dataSourceCharger
            // 
            this.dataSourceCharger.DataSource = typeof(BelnoRo.Logic.Data.ChargerParameters);
            // 
            // numEndOfChargeVoltage
            // 
            this.numEndOfChargeVoltage.DecimalPlaces = 2;
            resources.ApplyResources(this.numEndOfChargeVoltage, "numEndOfChargeVoltage");
            this.numEndOfChargeVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numEndOfChargeVoltage.Name = "numEndOfChargeVoltage";
            this.toolTipEditCharger.SetToolTip(this.numEndOfChargeVoltage, resources.GetString("numEndOfChargeVoltage.ToolTip"));
            this.numEndOfChargeVoltage.Value = new decimal(new int[] { 297, 0, 0, 65536 });
            // 
            // lbResultingEndOfChargeVoltage
            // 
            this.lbResultingEndOfChargeVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.lbResultingEndOfChargeVoltage, "lbResultingEndOfChargeVoltage");
            this.lbResultingEndOfChargeVoltage.Name = "lbResultingEndOfChargeVoltage";
            // 
            // cbBatteryHasIntegradedCharger
            // 
            resources.ApplyResources(this.cbBatteryHasIntegradedCharger, "cbBatteryHasIntegradedCharger");
            this.cbBatteryHasIntegradedCharger.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceCharger, "BatteryHasIntegratedCharger", true));
            this.cbBatteryHasIntegradedCharger.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbBatteryHasIntegradedCharger.Name = "cbBatteryHasIntegradedCharger";
            this.toolTipEditCharger.SetToolTip(this.cbBatteryHasIntegradedCharger, resources.GetString("cbBatteryHasIntegradedCharger.ToolTip"));
            this.cbBatteryHasIntegradedCharger.UseVisualStyleBackColor = true;
            // 
            // cbMaxiumChargeTime
            // 
            resources.ApplyResources(this.cbMaxiumChargeTime, "cbMaxiumChargeTime");
            this.cbMaxiumChargeTime.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.dataSourceCharger, "ManualSetChargeDuration", true));
            this.cbMaxiumChargeTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbMaxiumChargeTime.Name = "cbMaxiumChargeTime";
            this.cbMaxiumChargeTime.UseVisualStyleBackColor = true;
            this.cbMaxiumChargeTime.CheckedChanged += new System.EventHandler(this.cbMaxiumChargeTime_CheckedChanged);
            // 
            // mtbMaxiumChargeDuration
            // 
            resources.ApplyResources(this.mtbMaxiumChargeDuration, "mtbMaxiumChargeDuration");
            this.mtbMaxiumChargeDuration.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mtbMaxiumChargeDuration.Name = "mtbMaxiumChargeDuration";
            this.mtbMaxiumChargeDuration.ValidatingType = typeof(System.DateTime);
            this.mtbMaxiumChargeDuration.Validated += new System.EventHandler(this.mtbMaxiumChargeDuration_Validated);
            // 
            // tbChargeModelName
            // 
            this.tbChargeModelName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataSourceCharger, "ModelName", true));
            this.tbChargeModelName.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbChargeModelName, "tbChargeModelName");
            this.tbChargeModelName.Name = "tbChargeModelName";
            this.tbChargeModelName.ReadOnly = true;
            this.toolTipEditCharger.SetToolTip(this.tbChargeModelName, resources.GetString("tbChargeModelName.ToolTip"));
            // 
            // numNominalCurrentTolerance
            // 
            this.numNominalCurrentTolerance.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceCharger, "NominalCurrentTolerance", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numNominalCurrentTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numNominalCurrentTolerance, "numNominalCurrentTolerance");
            this.numNominalCurrentTolerance.Name = "numNominalCurrentTolerance";
            this.toolTipEditCharger.SetToolTip(this.numNominalCurrentTolerance, resources.GetString("numNominalCurrentTolerance.ToolTip"));
            this.numNominalCurrentTolerance.Value = new decimal(new int[] { 20, 0, 0, 0 });
            // 
            // lbNominalCurrentTolerance
            // 
            this.lbNominalCurrentTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.lbNominalCurrentTolerance, "lbNominalCurrentTolerance");
            this.lbNominalCurrentTolerance.Name = "lbNominalCurrentTolerance";
            // 
            // numOutputVoltageTolerance
            // 
            this.numOutputVoltageTolerance.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceCharger, "ChargerOutputVoltageErrorTolerance", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numOutputVoltageTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numOutputVoltageTolerance, "numOutputVoltageTolerance");
            this.numOutputVoltageTolerance.Name = "numOutputVoltageTolerance";
            this.toolTipEditCharger.SetToolTip(this.numOutputVoltageTolerance, resources.GetString("numOutputVoltageTolerance.ToolTip"));
            this.numOutputVoltageTolerance.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.numOutputVoltageTolerance.ValueChanged += new System.EventHandler(this.numOutputVoltageTolerance_ValueChanged);
            this.numOutputVoltageTolerance.Validated += new System.EventHandler(this.numOutputVoltageTolerance_Validated);
            // 
            // numOutputVoltage
            // 
            this.numOutputVoltage.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceCharger, "OutputVoltage", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numOutputVoltage.DecimalPlaces = 2;
            this.numOutputVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numOutputVoltage, "numOutputVoltage");
            this.numOutputVoltage.Name = "numOutputVoltage";
            this.toolTipEditCharger.SetToolTip(this.numOutputVoltage, resources.GetString("numOutputVoltage.ToolTip"));
            this.numOutputVoltage.Value = new decimal(new int[] { 297, 0, 0, 65536 });
            this.numOutputVoltage.ValueChanged += new System.EventHandler(this.numOutputVoltage_ValueChanged);
            this.numOutputVoltage.Validated += new System.EventHandler(this.numOutputVoltage_Validated);
            // 
            // lbOutputVoltageTolerance
            // 
            this.lbOutputVoltageTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.lbOutputVoltageTolerance, "lbOutputVoltageTolerance");
            this.lbOutputVoltageTolerance.Name = "lbOutputVoltageTolerance";
            // 
            // lbOutputVoltage
            // 
            resources.ApplyResources(this.lbOutputVoltage, "lbOutputVoltage");
            this.lbOutputVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbOutputVoltage.Name = "lbOutputVoltage";
            // 
            // lbChargerModel
            // 
            resources.ApplyResources(this.lbChargerModel, "lbChargerModel");
            this.lbChargerModel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbChargerModel.Name = "lbChargerModel";
            // 
            // tbChargerBarcodeMatch
            // 
            this.tbChargerBarcodeMatch.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataSourceCharger, "BarCodeMatch", true));
            this.tbChargerBarcodeMatch.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbChargerBarcodeMatch, "tbChargerBarcodeMatch");
            this.tbChargerBarcodeMatch.Name = "tbChargerBarcodeMatch";
            this.toolTipEditCharger.SetToolTip(this.tbChargerBarcodeMatch, resources.GetString("tbChargerBarcodeMatch.ToolTip"));
            // 
            // lbChargerBarcodeMatch
            // 
            resources.ApplyResources(this.lbChargerBarcodeMatch, "lbChargerBarcodeMatch");
            this.lbChargerBarcodeMatch.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbChargerBarcodeMatch.Name = "lbChargerBarcodeMatch";
            // 
            // numNominalCurrent
            // 
            this.numNominalCurrent.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceCharger, "RatedCurrent", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numNominalCurrent.DecimalPlaces = 2;
            this.numNominalCurrent.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numNominalCurrent, "numNominalCurrent");
            this.numNominalCurrent.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            this.numNominalCurrent.Name = "numNominalCurrent";
            this.toolTipEditCharger.SetToolTip(this.numNominalCurrent, resources.GetString("numNominalCurrent.ToolTip"));
            this.numNominalCurrent.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.numNominalCurrent.ValueChanged += new System.EventHandler(this.numNominalCurrent_ValueChanged);
            this.numNominalCurrent.Validated += new System.EventHandler(this.numNominalCurrent_Validated);
            // 
            // numNominalChargerVoltage
            // 
            this.numNominalChargerVoltage.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataSourceCharger, "NominalVoltage", true));
            this.numNominalChargerVoltage.DecimalPlaces = 2;
            this.numNominalChargerVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.numNominalChargerVoltage, "numNominalChargerVoltage");
            this.numNominalChargerVoltage.Name = "numNominalChargerVoltage";
            this.toolTipEditCharger.SetToolTip(this.numNominalChargerVoltage, resources.GetString("numNominalChargerVoltage.ToolTip"));
            this.numNominalChargerVoltage.Value = new decimal(new int[] { 24, 0, 0, 0 });
            // 
            // lbNominalChargerVoltage
            // 
            resources.ApplyResources(this.lbNominalChargerVoltage, "lbNominalChargerVoltage");
            this.lbNominalChargerVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbNominalChargerVoltage.Name = "lbNominalChargerVoltage";
            // 
            // lbNominalCurrent
            // 
            resources.ApplyResources(this.lbNominalCurrent, "lbNominalCurrent");
            this.lbNominalCurrent.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbNominalCurrent.Name = "lbNominalCurrent";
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
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Tag = "The picture of the charger";
            // 
            // gbChargerPicture
            // 
            resources.ApplyResources(this.gbChargerPicture, "gbChargerPicture");
            this.gbChargerPicture.Controls.Add(this.btRemoveImage);
            this.gbChargerPicture.Controls.Add(this.pictureBox1);
            this.gbChargerPicture.Controls.Add(this.btAddImage);
            this.gbChargerPicture.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbChargerPicture.Name = "gbChargerPicture";
            this.gbChargerPicture.TabStop = false;
            // 
            // btRemoveImage
            // 
            this.btRemoveImage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btRemoveImage, "btRemoveImage");
            this.btRemoveImage.Name = "btRemoveImage";
            this.btRemoveImage.UseVisualStyleBackColor = true;
            this.btRemoveImage.Click += new System.EventHandler(this.btRemoveImage_Click);
            // 
            // btAddImage
            // 
            this.btAddImage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btAddImage, "btAddImage");
            this.btAddImage.Name = "btAddImage";
            this.btAddImage.UseVisualStyleBackColor = true;
            this.btAddImage.Click += new System.EventHandler(this.btAddImage_Click);
            // 
            // toolTip
            // 
            this.toolTip.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            // 
            // EditCharger
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.gbChargerPicture);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.gbChargerSpecifications);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditCharger";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.EditCharger_Shown);
            this.gbChargerSpecifications.ResumeLayout(false);
            this.gbChargerSpecifications.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSourceCharger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEndOfChargeVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNominalCurrentTolerance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOutputVoltageTolerance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOutputVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNominalCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNominalChargerVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gbChargerPicture.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbChargerSpecifications;
        private System.Windows.Forms.TextBox tbChargeModelName;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numNominalCurrentTolerance;
        private System.Windows.Forms.Label lbNominalCurrentTolerance;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numOutputVoltageTolerance;
        private BelnoRo.Core.GUI.NumericUpDownEx numOutputVoltage;
        private System.Windows.Forms.Label lbOutputVoltageTolerance;
        private System.Windows.Forms.Label lbOutputVoltage;
        private System.Windows.Forms.Label lbChargerModel;
        private System.Windows.Forms.TextBox tbChargerBarcodeMatch;
        private System.Windows.Forms.Label lbChargerBarcodeMatch;
        private BelnoRo.Core.GUI.NumericUpDownEx numNominalCurrent;
        private BelnoRo.Core.GUI.NumericUpDownEx numNominalChargerVoltage;
        private System.Windows.Forms.Label lbNominalChargerVoltage;
        private System.Windows.Forms.Label lbNominalCurrent;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.CheckBox cbMaxiumChargeTime;
        private System.Windows.Forms.MaskedTextBox mtbMaxiumChargeDuration;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.GroupBox gbChargerPicture;
        private System.Windows.Forms.Button btRemoveImage;
        private System.Windows.Forms.Button btAddImage;
        private System.Windows.Forms.BindingSource dataSourceCharger;
        private System.Windows.Forms.CheckBox cbBatteryHasIntegradedCharger;
        private System.Windows.Forms.ToolTip toolTipEditCharger;
        private BelnoRo.Core.GUI.NumericUpDownEx numEndOfChargeVoltage;
        private System.Windows.Forms.Label lbResultingEndOfChargeVoltage;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
