namespace BelnoRo.UI.Measurements
{
    partial class HelpBatterySelection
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpBatterySelection));
            this.selectionSteps = new System.Windows.Forms.TabControl();
            this.tabPageVoltage = new System.Windows.Forms.TabPage();
            this.lbVoltageSelectionExplanation = new System.Windows.Forms.Label();
            this.cbNominalVoltage = new System.Windows.Forms.ComboBox();
            this.lbNominalVoltage = new System.Windows.Forms.Label();
            this.tabPageCapacity = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.lbEnergy = new System.Windows.Forms.Label();
            this.numEnergy = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.lbCapacity = new System.Windows.Forms.Label();
            this.numCapacity = new BelnoRo.Core.GUI.InvariantCultureNumericUpDown();
            this.btNext = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btBack = new System.Windows.Forms.Button();
            this.selectionSteps.SuspendLayout();
            this.tabPageVoltage.SuspendLayout();
            this.tabPageCapacity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numEnergy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCapacity)).BeginInit();
            this.SuspendLayout();
            // 
            // selectionSteps
            // 
            resources.ApplyResources(this.selectionSteps, "selectionSteps");
            this.selectionSteps.Controls.Add(this.tabPageVoltage);
            this.selectionSteps.Controls.Add(this.tabPageCapacity);
            this.selectionSteps.Name = "selectionSteps";
            this.selectionSteps.SelectedIndex = 0;
            // 
            // tabPageVoltage
            // 
            this.tabPageVoltage.Controls.Add(this.lbVoltageSelectionExplanation);
            this.tabPageVoltage.Controls.Add(this.cbNominalVoltage);
            this.tabPageVoltage.Controls.Add(this.lbNominalVoltage);
            resources.ApplyResources(this.tabPageVoltage, "tabPageVoltage");
            this.tabPageVoltage.Name = "tabPageVoltage";
            this.tabPageVoltage.UseVisualStyleBackColor = true;
            // 
            // lbVoltageSelectionExplanation
            // 
            resources.ApplyResources(this.lbVoltageSelectionExplanation, "lbVoltageSelectionExplanation");
            this.lbVoltageSelectionExplanation.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbVoltageSelectionExplanation.Name = "lbVoltageSelectionExplanation";
            // 
            // cbNominalVoltage
            // 
            resources.ApplyResources(this.cbNominalVoltage, "cbNominalVoltage");
            this.cbNominalVoltage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNominalVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbNominalVoltage.FormattingEnabled = true;
            this.cbNominalVoltage.Name = "cbNominalVoltage";
            // 
            // lbNominalVoltage
            // 
            resources.ApplyResources(this.lbNominalVoltage, "lbNominalVoltage");
            this.lbNominalVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbNominalVoltage.Name = "lbNominalVoltage";
            // 
            // tabPageCapacity
            // 
            this.tabPageCapacity.Controls.Add(this.label1);
            this.tabPageCapacity.Controls.Add(this.lbEnergy);
            this.tabPageCapacity.Controls.Add(this.numEnergy);
            this.tabPageCapacity.Controls.Add(this.lbCapacity);
            this.tabPageCapacity.Controls.Add(this.numCapacity);
            resources.ApplyResources(this.tabPageCapacity, "tabPageCapacity");
            this.tabPageCapacity.Name = "tabPageCapacity";
            this.tabPageCapacity.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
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
            // 
            // lbCapacity
            // 
            resources.ApplyResources(this.lbCapacity, "lbCapacity");
            this.lbCapacity.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbCapacity.Name = "lbCapacity";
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
            // 
            // btNext
            // 
            resources.ApplyResources(this.btNext, "btNext");
            this.btNext.Name = "btNext";
            this.btNext.UseVisualStyleBackColor = true;
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btBack
            // 
            resources.ApplyResources(this.btBack, "btBack");
            this.btBack.Name = "btBack";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // HelpBatterySelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btBack);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btNext);
            this.Controls.Add(this.selectionSteps);
            this.MaximizeBox = false;
            this.Name = "HelpBatterySelection";
            this.ShowInTaskbar = false;
            this.selectionSteps.ResumeLayout(false);
            this.tabPageVoltage.ResumeLayout(false);
            this.tabPageVoltage.PerformLayout();
            this.tabPageCapacity.ResumeLayout(false);
            this.tabPageCapacity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numEnergy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCapacity)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl selectionSteps;
        private System.Windows.Forms.TabPage tabPageVoltage;
        private System.Windows.Forms.TabPage tabPageCapacity;
        private System.Windows.Forms.Button btNext;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btBack;
        private System.Windows.Forms.Label lbVoltageSelectionExplanation;
        private System.Windows.Forms.ComboBox cbNominalVoltage;
        private System.Windows.Forms.Label lbNominalVoltage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbEnergy;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numEnergy;
        private System.Windows.Forms.Label lbCapacity;
        private BelnoRo.Core.GUI.InvariantCultureNumericUpDown numCapacity;
    }
}
