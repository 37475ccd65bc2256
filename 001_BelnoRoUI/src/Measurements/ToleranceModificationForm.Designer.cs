namespace BelnoRo.UI.Measurements
{
    partial class ToleranceModificationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToleranceModificationForm));
            btCancel = new System.Windows.Forms.Button();
            btOk = new System.Windows.Forms.Button();
            numCapicityRemaining = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            lbCapacityTolerance = new System.Windows.Forms.Label();
            lbBatteryResistance = new System.Windows.Forms.Label();
            numBatteryImpedance = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            numOutputVoltageTolerance = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            lbOutputVoltage = new System.Windows.Forms.Label();
            lbMinutes = new System.Windows.Forms.Label();
            numPauseBetweenDischargeAndCharge = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            lbBreakBetweenDischargeAndCharge = new System.Windows.Forms.Label();
            lbOutputVoltageTolerance = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)numCapicityRemaining).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numBatteryImpedance).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numOutputVoltageTolerance).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numPauseBetweenDischargeAndCharge).BeginInit();
            SuspendLayout();
            // 
            // btCancel
            // 
            resources.ApplyResources(btCancel, "btCancel");
            btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btCancel.Name = "btCancel";
            btCancel.UseVisualStyleBackColor = true;
            btCancel.Click += btCancel_Click;
            // 
            // btOk
            // 
            resources.ApplyResources(btOk, "btOk");
            btOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btOk.Name = "btOk";
            btOk.UseVisualStyleBackColor = true;
            btOk.Click += btOk_Click;
            // 
            // numCapicityRemaining
            // 
            numCapicityRemaining.ForeColor = System.Drawing.SystemColors.WindowText;
            resources.ApplyResources(numCapicityRemaining, "numCapicityRemaining");
            numCapicityRemaining.Name = "numCapicityRemaining";
            numCapicityRemaining.Value = new decimal(new int[] { 70, 0, 0, 0 });
            // 
            // lbCapacityTolerance
            // 
            resources.ApplyResources(lbCapacityTolerance, "lbCapacityTolerance");
            lbCapacityTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            lbCapacityTolerance.Name = "lbCapacityTolerance";
            // 
            // lbBatteryResistance
            // 
            resources.ApplyResources(lbBatteryResistance, "lbBatteryResistance");
            lbBatteryResistance.ForeColor = System.Drawing.SystemColors.ControlText;
            lbBatteryResistance.Name = "lbBatteryResistance";
            // 
            // numBatteryImpedance
            // 
            numBatteryImpedance.ForeColor = System.Drawing.SystemColors.WindowText;
            resources.ApplyResources(numBatteryImpedance, "numBatteryImpedance");
            numBatteryImpedance.Maximum = new decimal(new int[] { 3000, 0, 0, 0 });
            numBatteryImpedance.Name = "numBatteryImpedance";
            numBatteryImpedance.Value = new decimal(new int[] { 400, 0, 0, 0 });
            // 
            // numOutputVoltageTolerance
            // 
            numOutputVoltageTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(numOutputVoltageTolerance, "numOutputVoltageTolerance");
            numOutputVoltageTolerance.Name = "numOutputVoltageTolerance";
            numOutputVoltageTolerance.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // lbOutputVoltage
            // 
            resources.ApplyResources(lbOutputVoltage, "lbOutputVoltage");
            lbOutputVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            lbOutputVoltage.Name = "lbOutputVoltage";
            // 
            // lbMinutes
            // 
            resources.ApplyResources(lbMinutes, "lbMinutes");
            lbMinutes.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMinutes.Name = "lbMinutes";
            // 
            // numPauseBetweenDischargeAndCharge
            // 
            numPauseBetweenDischargeAndCharge.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(numPauseBetweenDischargeAndCharge, "numPauseBetweenDischargeAndCharge");
            numPauseBetweenDischargeAndCharge.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            numPauseBetweenDischargeAndCharge.Name = "numPauseBetweenDischargeAndCharge";
            numPauseBetweenDischargeAndCharge.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // lbBreakBetweenDischargeAndCharge
            // 
            resources.ApplyResources(lbBreakBetweenDischargeAndCharge, "lbBreakBetweenDischargeAndCharge");
            lbBreakBetweenDischargeAndCharge.ForeColor = System.Drawing.SystemColors.ControlText;
            lbBreakBetweenDischargeAndCharge.Name = "lbBreakBetweenDischargeAndCharge";
            // 
            // lbOutputVoltageTolerance
            // 
            resources.ApplyResources(lbOutputVoltageTolerance, "lbOutputVoltageTolerance");
            lbOutputVoltageTolerance.ForeColor = System.Drawing.SystemColors.ControlText;
            lbOutputVoltageTolerance.Name = "lbOutputVoltageTolerance";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // ToleranceModificationForm
            // 
            AcceptButton = btOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btCancel;
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(lbMinutes);
            Controls.Add(numPauseBetweenDischargeAndCharge);
            Controls.Add(lbBreakBetweenDischargeAndCharge);
            Controls.Add(numOutputVoltageTolerance);
            Controls.Add(lbOutputVoltageTolerance);
            Controls.Add(lbOutputVoltage);
            Controls.Add(numCapicityRemaining);
            Controls.Add(lbCapacityTolerance);
            Controls.Add(lbBatteryResistance);
            Controls.Add(numBatteryImpedance);
            Controls.Add(btOk);
            Controls.Add(btCancel);
            DoubleBuffered = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ToleranceModificationForm";
            ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)numCapicityRemaining).EndInit();
            ((System.ComponentModel.ISupportInitialize)numBatteryImpedance).EndInit();
            ((System.ComponentModel.ISupportInitialize)numOutputVoltageTolerance).EndInit();
            ((System.ComponentModel.ISupportInitialize)numPauseBetweenDischargeAndCharge).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numCapicityRemaining;
        private System.Windows.Forms.Label lbCapacityTolerance;
        private System.Windows.Forms.Label lbBatteryResistance;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numBatteryImpedance;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numOutputVoltageTolerance;
        private System.Windows.Forms.Label lbOutputVoltage;
        private System.Windows.Forms.Label lbMinutes;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numPauseBetweenDischargeAndCharge;
        private System.Windows.Forms.Label lbBreakBetweenDischargeAndCharge;
        private System.Windows.Forms.Label lbOutputVoltageTolerance;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
