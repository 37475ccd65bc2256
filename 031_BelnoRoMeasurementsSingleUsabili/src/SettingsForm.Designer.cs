namespace BelnoRo.Measurements.SingleUsabilityLoad
{
    partial class SettingsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtExplanation = new System.Windows.Forms.TextBox();
            this.lbMaximumAllowedResistanceUnit = new System.Windows.Forms.Label();
            this.numMaximumAllowedResistance = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.lbMaximumAllowedResistance = new System.Windows.Forms.Label();
            this.lbEnginePowerUnit = new System.Windows.Forms.Label();
            this.numEnginePower = new BelnoRo.Core.GUI.NumericUpDownEx();
            this.lbEnginePower = new System.Windows.Forms.Label();
            this.lbPeakPowerUnit = new System.Windows.Forms.Label();
            this.lbPeakPower = new System.Windows.Forms.Label();
            this.numPeakPower = new BelnoRo.Core.GUI.NumericUpDownEx();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numMaximumAllowedResistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEnginePower)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPeakPower)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // txtExplanation
            // 
            resources.ApplyResources(this.txtExplanation, "txtExplanation");
            this.txtExplanation.Name = "txtExplanation";
            this.txtExplanation.ReadOnly = true;
            // 
            // lbMaximumAllowedResistanceUnit
            // 
            resources.ApplyResources(this.lbMaximumAllowedResistanceUnit, "lbMaximumAllowedResistanceUnit");
            this.lbMaximumAllowedResistanceUnit.Name = "lbMaximumAllowedResistanceUnit";
            // 
            // numMaximumAllowedResistance
            // 
            this.numMaximumAllowedResistance.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            resources.ApplyResources(this.numMaximumAllowedResistance, "numMaximumAllowedResistance");
            this.numMaximumAllowedResistance.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.numMaximumAllowedResistance.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numMaximumAllowedResistance.Name = "numMaximumAllowedResistance";
            this.numMaximumAllowedResistance.Value = new decimal(new int[] {
            350,
            0,
            0,
            0});
            // 
            // lbMaximumAllowedResistance
            // 
            resources.ApplyResources(this.lbMaximumAllowedResistance, "lbMaximumAllowedResistance");
            this.lbMaximumAllowedResistance.Name = "lbMaximumAllowedResistance";
            // 
            // lbEnginePowerUnit
            // 
            resources.ApplyResources(this.lbEnginePowerUnit, "lbEnginePowerUnit");
            this.lbEnginePowerUnit.Name = "lbEnginePowerUnit";
            // 
            // numEnginePower
            // 
            this.numEnginePower.DecimalPlaces = 1;
            this.numEnginePower.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this.numEnginePower, "numEnginePower");
            this.numEnginePower.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.numEnginePower.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numEnginePower.Name = "numEnginePower";
            this.numEnginePower.Value = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.numEnginePower.ValueChanged += new System.EventHandler(this.numEnginePower_ValueChanged);
            // 
            // lbEnginePower
            // 
            resources.ApplyResources(this.lbEnginePower, "lbEnginePower");
            this.lbEnginePower.Name = "lbEnginePower";
            // 
            // lbPeakPowerUnit
            // 
            resources.ApplyResources(this.lbPeakPowerUnit, "lbPeakPowerUnit");
            this.lbPeakPowerUnit.Name = "lbPeakPowerUnit";
            // 
            // lbPeakPower
            // 
            resources.ApplyResources(this.lbPeakPower, "lbPeakPower");
            this.lbPeakPower.Name = "lbPeakPower";
            // 
            // numPeakPower
            // 
            this.numPeakPower.DecimalPlaces = 1;
            this.numPeakPower.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this.numPeakPower, "numPeakPower");
            this.numPeakPower.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numPeakPower.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numPeakPower.Name = "numPeakPower";
            this.numPeakPower.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lbPeakPowerUnit);
            this.Controls.Add(this.lbPeakPower);
            this.Controls.Add(this.numPeakPower);
            this.Controls.Add(this.lbMaximumAllowedResistanceUnit);
            this.Controls.Add(this.lbMaximumAllowedResistance);
            this.Controls.Add(this.numMaximumAllowedResistance);
            this.Controls.Add(this.txtExplanation);
            this.Controls.Add(this.lbEnginePowerUnit);
            this.Controls.Add(this.lbEnginePower);
            this.Controls.Add(this.numEnginePower);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.numMaximumAllowedResistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEnginePower)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPeakPower)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtExplanation;
        private System.Windows.Forms.Label lbMaximumAllowedResistanceUnit;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numMaximumAllowedResistance;
        private System.Windows.Forms.Label lbMaximumAllowedResistance;
        private System.Windows.Forms.Label lbEnginePowerUnit;
        private BelnoRo.Core.GUI.NumericUpDownEx numEnginePower;
        private System.Windows.Forms.Label lbEnginePower;
        private System.Windows.Forms.Label lbPeakPowerUnit;
        private System.Windows.Forms.Label lbPeakPower;
        private BelnoRo.Core.GUI.NumericUpDownEx numPeakPower;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
