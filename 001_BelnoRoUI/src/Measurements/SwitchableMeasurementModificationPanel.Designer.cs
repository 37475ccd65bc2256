namespace BelnoRo.UI.Measurements
{
    public partial class SwitchableMeasurementModificationPanel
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwitchableMeasurementModificationPanel));
            this.cbChangeMeasurementProcess = new System.Windows.Forms.CheckBox();
            this.measurementModificationPanel = new MeasurementModificationPanel();
            this.SuspendLayout();
            // 
            // cbChangeMeasurementProcess
            // 
            resources.ApplyResources(this.cbChangeMeasurementProcess, "cbChangeMeasurementProcess");
            this.cbChangeMeasurementProcess.Name = "cbChangeMeasurementProcess";
            this.cbChangeMeasurementProcess.UseVisualStyleBackColor = true;
            this.cbChangeMeasurementProcess.CheckedChanged += new System.EventHandler(this.cbChangeMeasurementProcess_CheckedChanged);
            // 
            // measurementModificationPanel
            // 
            resources.ApplyResources(this.measurementModificationPanel, "measurementModificationPanel");
            this.measurementModificationPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.measurementModificationPanel.CycleCount = 1;
            this.measurementModificationPanel.DoBMSTracking = false;
            this.measurementModificationPanel.DoDischarge = true;
            this.measurementModificationPanel.DoPreCharge = true;
            this.measurementModificationPanel.DoReCharge = true;
            this.measurementModificationPanel.HideBMSTracking = false;
            this.measurementModificationPanel.Name = "measurementModificationPanel";
            // 
            // SwitchableMeasurementModificationPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbChangeMeasurementProcess);
            this.Controls.Add(this.measurementModificationPanel);
            this.MinimumSize = new System.Drawing.Size(378, 79);
            this.Name = "SwitchableMeasurementModificationPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox cbChangeMeasurementProcess;
        private MeasurementModificationPanel measurementModificationPanel;
    }
}
