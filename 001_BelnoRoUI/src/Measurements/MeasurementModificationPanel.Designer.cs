using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core.GUI;

namespace BelnoRo.UI.Measurements
{
    partial class MeasurementModificationPanel
    {
        #region Variabelen

        /// <summary>
        /// Variabele die de designer gebruikt. 
        /// </summary>
        private IContainer components = null;

        private CheckBox cbBMSTracking;
        private Label lbCycleCount;
        private InvariantCultureNumericUpDown numCycleCount;
        private CheckBox cbDoReCharge;
        private CheckBox cbDoDischarge;
        private CheckBox cbDoPreCharge;
        private CheckBox cbEnableChargeRelay;

        #endregion

        #region Destructor

        /// <summary>
        /// Overschreven methode die de stoppende en bezige methodes opruimt.
        /// </summary>
        /// <param name="disposing">Of het om een operatie gaat die complete stop is.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer gegenereerde code

        /// <summary>
        /// Benodigde methode voor de designer—
        /// niet aanpassen met de editor-code. 
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(MeasurementModificationPanel));
            this.cbBMSTracking = new CheckBox();
            this.lbCycleCount = new Label();
            this.numCycleCount = new InvariantCultureNumericUpDown();
            this.cbDoReCharge = new CheckBox();
            this.cbDoDischarge = new CheckBox();
            this.cbDoPreCharge = new CheckBox();
            this.cbEnableChargeRelay = new CheckBox();
            ((ISupportInitialize)(this.numCycleCount)).BeginInit();
            this.SuspendLayout();
            // 
            // cbBMSTracking
            // 
            resources.ApplyResources(this.cbBMSTracking, "cbBMSTracking");
            this.cbBMSTracking.Name = "cbBMSTracking";
            this.cbBMSTracking.UseVisualStyleBackColor = true;
            // 
            // lbCycleCount
            // 
            resources.ApplyResources(this.lbCycleCount, "lbCycleCount");
            this.lbCycleCount.Name = "lbCycleCount";
            // 
            // numCycleCount
            // 
            resources.ApplyResources(this.numCycleCount, "numCycleCount");
            this.numCycleCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numCycleCount.Name = "numCycleCount";
            this.numCycleCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numCycleCount.ValueChanged += new System.EventHandler(this.numCycleCount_ValueChanged);
            // 
            // cbDoReCharge
            // 
            resources.ApplyResources(this.cbDoReCharge, "cbDoReCharge");
            this.cbDoReCharge.Checked = true;
            this.cbDoReCharge.CheckState = CheckState.Checked;
            this.cbDoReCharge.Name = "cbDoReCharge";
            this.cbDoReCharge.UseVisualStyleBackColor = true;
            // 
            // cbDoDischarge
            // 
            resources.ApplyResources(this.cbDoDischarge, "cbDoDischarge");
            this.cbDoDischarge.Checked = true;
            this.cbDoDischarge.CheckState = CheckState.Checked;
            this.cbDoDischarge.Name = "cbDoDischarge";
            this.cbDoDischarge.UseVisualStyleBackColor = true;
            // 
            // cbDoPreCharge
            // 
            resources.ApplyResources(this.cbDoPreCharge, "cbDoPreCharge");
            this.cbDoPreCharge.Checked = true;
            this.cbDoPreCharge.CheckState = CheckState.Checked;
            this.cbDoPreCharge.Name = "cbDoPreCharge";
            this.cbDoPreCharge.UseVisualStyleBackColor = true;
            // 
            // cbEnableChargeRelay
            // 
            resources.ApplyResources(this.cbEnableChargeRelay, "cbEnableChargeRelay");
            this.cbEnableChargeRelay.Name = "cbEnableChargeRelay";
            this.cbEnableChargeRelay.UseVisualStyleBackColor = true;

            // 
            // MeasurementModificationPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cbEnableChargeRelay);
            this.Controls.Add(this.cbBMSTracking);
            this.Controls.Add(this.lbCycleCount);
            this.Controls.Add(this.numCycleCount);
            this.Controls.Add(this.cbDoReCharge);
            this.Controls.Add(this.cbDoDischarge);
            this.Controls.Add(this.cbDoPreCharge);
            this.MinimumSize = new System.Drawing.Size(375, 68);
            this.Name = "MeasurementModificationPanel";
            ((ISupportInitialize)(this.numCycleCount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
