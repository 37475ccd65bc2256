namespace BelnoRo.UI.Measurements {
    partial class ProgressRepresentation {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressRepresentation));
            this.progressSteps = new System.Windows.Forms.TableLayoutPanel();
            this.cooldownToReChargeLabel1 = new System.Windows.Forms.Label();
            this.dischargeToCooldownLabel1 = new System.Windows.Forms.Label();
            this.waitForDischargeToDischargeLabel1 = new System.Windows.Forms.Label();
            this.preChargeToWaitForDischargeLabel1 = new System.Windows.Forms.Label();
            this.reChargeLabel = new System.Windows.Forms.Label();
            this.cooldownToReChargeLabel2 = new System.Windows.Forms.Label();
            this.cooldownLabel = new System.Windows.Forms.Label();
            this.dischargeToCooldownLabel2 = new System.Windows.Forms.Label();
            this.dischargingLabel = new System.Windows.Forms.Label();
            this.waitForDischargeToDischargeLabel2 = new System.Windows.Forms.Label();
            this.waitForDischargeLabel = new System.Windows.Forms.Label();
            this.preChargeToWaitForDischargeLabel2 = new System.Windows.Forms.Label();
            this.reChargePicture = new System.Windows.Forms.PictureBox();
            this.cooldownPicture = new System.Windows.Forms.PictureBox();
            this.dischargingPicture = new System.Windows.Forms.PictureBox();
            this.waitForDischargePicture = new System.Windows.Forms.PictureBox();
            this.preChargeToWaitForDischargePicture = new System.Windows.Forms.PictureBox();
            this.waitForDischargeToDischargePicture = new System.Windows.Forms.PictureBox();
            this.dischargeToCooldownPicture = new System.Windows.Forms.PictureBox();
            this.cooldownToReChargePicture = new System.Windows.Forms.PictureBox();
            this.preChargePicture = new System.Windows.Forms.PictureBox();
            this.preChargeLabel = new System.Windows.Forms.Label();
            this.cycleRepresentationPanel = new BelnoRo.UI.Measurements.CycleRepresentationPanel();
            this.waitForDischargeProgressBar = new System.Windows.Forms.ProgressBar();
            this.dischargingProgressBar = new System.Windows.Forms.ProgressBar();
            this.cooldownProgressBar = new System.Windows.Forms.ProgressBar();
            this.reChargeProgressBar = new System.Windows.Forms.ProgressBar();
            this.preChargeProgressBar = new System.Windows.Forms.ProgressBar();
            this.progressSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reChargePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cooldownPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dischargingPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.waitForDischargePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.preChargeToWaitForDischargePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.waitForDischargeToDischargePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dischargeToCooldownPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cooldownToReChargePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.preChargePicture)).BeginInit();
            this.SuspendLayout();
            // 
            // progressSteps
            // 
            this.progressSteps.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.progressSteps, "progressSteps");
            this.progressSteps.Controls.Add(this.cooldownToReChargeLabel1, 7, 2);
            this.progressSteps.Controls.Add(this.dischargeToCooldownLabel1, 5, 2);
            this.progressSteps.Controls.Add(this.waitForDischargeToDischargeLabel1, 3, 2);
            this.progressSteps.Controls.Add(this.preChargeToWaitForDischargeLabel1, 1, 2);
            this.progressSteps.Controls.Add(this.reChargeLabel, 8, 3);
            this.progressSteps.Controls.Add(this.cooldownToReChargeLabel2, 7, 3);
            this.progressSteps.Controls.Add(this.cooldownLabel, 6, 3);
            this.progressSteps.Controls.Add(this.dischargeToCooldownLabel2, 5, 3);
            this.progressSteps.Controls.Add(this.dischargingLabel, 4, 3);
            this.progressSteps.Controls.Add(this.waitForDischargeToDischargeLabel2, 3, 3);
            this.progressSteps.Controls.Add(this.waitForDischargeLabel, 2, 3);
            this.progressSteps.Controls.Add(this.preChargeToWaitForDischargeLabel2, 1, 3);
            this.progressSteps.Controls.Add(this.reChargePicture, 8, 1);
            this.progressSteps.Controls.Add(this.cooldownPicture, 6, 1);
            this.progressSteps.Controls.Add(this.dischargingPicture, 4, 1);
            this.progressSteps.Controls.Add(this.waitForDischargePicture, 2, 1);
            this.progressSteps.Controls.Add(this.preChargeToWaitForDischargePicture, 1, 1);
            this.progressSteps.Controls.Add(this.waitForDischargeToDischargePicture, 3, 1);
            this.progressSteps.Controls.Add(this.dischargeToCooldownPicture, 5, 1);
            this.progressSteps.Controls.Add(this.cooldownToReChargePicture, 7, 1);
            this.progressSteps.Controls.Add(this.preChargePicture, 0, 1);
            this.progressSteps.Controls.Add(this.preChargeLabel, 0, 3);
            this.progressSteps.Controls.Add(this.cycleRepresentationPanel, 0, 0);
            this.progressSteps.Controls.Add(this.waitForDischargeProgressBar, 2, 2);
            this.progressSteps.Controls.Add(this.dischargingProgressBar, 4, 2);
            this.progressSteps.Controls.Add(this.cooldownProgressBar, 6, 2);
            this.progressSteps.Controls.Add(this.reChargeProgressBar, 8, 2);
            this.progressSteps.Controls.Add(this.preChargeProgressBar, 0, 2);
            this.progressSteps.Name = "progressSteps";
            // 
            // cooldownToReChargeLabel1
            // 
            this.cooldownToReChargeLabel1.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.cooldownToReChargeLabel1, "cooldownToReChargeLabel1");
            this.cooldownToReChargeLabel1.Name = "cooldownToReChargeLabel1";
            // 
            // dischargeToCooldownLabel1
            // 
            this.dischargeToCooldownLabel1.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.dischargeToCooldownLabel1, "dischargeToCooldownLabel1");
            this.dischargeToCooldownLabel1.Name = "dischargeToCooldownLabel1";
            // 
            // waitForDischargeToDischargeLabel1
            // 
            this.waitForDischargeToDischargeLabel1.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.waitForDischargeToDischargeLabel1, "waitForDischargeToDischargeLabel1");
            this.waitForDischargeToDischargeLabel1.Name = "waitForDischargeToDischargeLabel1";
            // 
            // preChargeToWaitForDischargeLabel1
            // 
            this.preChargeToWaitForDischargeLabel1.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.preChargeToWaitForDischargeLabel1, "preChargeToWaitForDischargeLabel1");
            this.preChargeToWaitForDischargeLabel1.Name = "preChargeToWaitForDischargeLabel1";
            // 
            // reChargeLabel
            // 
            this.reChargeLabel.AutoEllipsis = true;
            this.reChargeLabel.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.reChargeLabel, "reChargeLabel");
            this.reChargeLabel.ForeColor = System.Drawing.Color.FromArgb(245, 144, 0);
            this.reChargeLabel.Name = "reChargeLabel";
            // 
            // cooldownToReChargeLabel2
            // 
            this.cooldownToReChargeLabel2.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.cooldownToReChargeLabel2, "cooldownToReChargeLabel2");
            this.cooldownToReChargeLabel2.Name = "cooldownToReChargeLabel2";
            // 
            // cooldownLabel
            // 
            this.cooldownLabel.AutoEllipsis = true;
            this.cooldownLabel.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.cooldownLabel, "cooldownLabel");
            this.cooldownLabel.ForeColor = System.Drawing.Color.FromArgb(245, 144, 0);
            this.cooldownLabel.Name = "cooldownLabel";
            // 
            // dischargeToCooldownLabel2
            // 
            this.dischargeToCooldownLabel2.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.dischargeToCooldownLabel2, "dischargeToCooldownLabel2");
            this.dischargeToCooldownLabel2.Name = "dischargeToCooldownLabel2";
            // 
            // dischargingLabel
            // 
            this.dischargingLabel.AutoEllipsis = true;
            this.dischargingLabel.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.dischargingLabel, "dischargingLabel");
            this.dischargingLabel.ForeColor = System.Drawing.Color.FromArgb(245, 144, 0);
            this.dischargingLabel.Name = "dischargingLabel";
            // 
            // waitForDischargeToDischargeLabel2
            // 
            this.waitForDischargeToDischargeLabel2.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.waitForDischargeToDischargeLabel2, "waitForDischargeToDischargeLabel2");
            this.waitForDischargeToDischargeLabel2.Name = "waitForDischargeToDischargeLabel2";
            // 
            // waitForDischargeLabel
            // 
            this.waitForDischargeLabel.AutoEllipsis = true;
            this.waitForDischargeLabel.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.waitForDischargeLabel, "waitForDischargeLabel");
            this.waitForDischargeLabel.ForeColor = System.Drawing.Color.FromArgb(245, 144, 0);
            this.waitForDischargeLabel.Name = "waitForDischargeLabel";
            // 
            // preChargeToWaitForDischargeLabel2
            // 
            this.preChargeToWaitForDischargeLabel2.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.preChargeToWaitForDischargeLabel2, "preChargeToWaitForDischargeLabel2");
            this.preChargeToWaitForDischargeLabel2.Name = "preChargeToWaitForDischargeLabel2";
            // 
            // reChargePicture
            // 
            resources.ApplyResources(this.reChargePicture, "reChargePicture");
            this.reChargePicture.Image = global::BelnoRo.Properties.Resources.ChargeDisabled;
            this.reChargePicture.Name = "reChargePicture";
            this.reChargePicture.TabStop = false;
            // 
            // cooldownPicture
            // 
            resources.ApplyResources(this.cooldownPicture, "cooldownPicture");
            this.cooldownPicture.Image = global::BelnoRo.Properties.Resources.WaitDisabled;
            this.cooldownPicture.Name = "cooldownPicture";
            this.cooldownPicture.TabStop = false;
            // 
            // dischargingPicture
            // 
            resources.ApplyResources(this.dischargingPicture, "dischargingPicture");
            this.dischargingPicture.Image = global::BelnoRo.Properties.Resources.DischargeDisabled;
            this.dischargingPicture.Name = "dischargingPicture";
            this.dischargingPicture.TabStop = false;
            // 
            // waitForDischargePicture
            // 
            resources.ApplyResources(this.waitForDischargePicture, "waitForDischargePicture");
            this.waitForDischargePicture.Image = global::BelnoRo.Properties.Resources.WaitDisabled;
            this.waitForDischargePicture.Name = "waitForDischargePicture";
            this.waitForDischargePicture.TabStop = false;
            // 
            // preChargeToWaitForDischargePicture
            // 
            this.preChargeToWaitForDischargePicture.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.preChargeToWaitForDischargePicture, "preChargeToWaitForDischargePicture");
            this.preChargeToWaitForDischargePicture.Image = global::BelnoRo.Properties.Resources.StepDisabled;
            this.preChargeToWaitForDischargePicture.Name = "preChargeToWaitForDischargePicture";
            this.preChargeToWaitForDischargePicture.TabStop = false;
            // 
            // waitForDischargeToDischargePicture
            // 
            this.waitForDischargeToDischargePicture.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.waitForDischargeToDischargePicture, "waitForDischargeToDischargePicture");
            this.waitForDischargeToDischargePicture.Image = global::BelnoRo.Properties.Resources.StepDisabled;
            this.waitForDischargeToDischargePicture.Name = "waitForDischargeToDischargePicture";
            this.waitForDischargeToDischargePicture.TabStop = false;
            // 
            // dischargeToCooldownPicture
            // 
            this.dischargeToCooldownPicture.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.dischargeToCooldownPicture, "dischargeToCooldownPicture");
            this.dischargeToCooldownPicture.Image = global::BelnoRo.Properties.Resources.StepDisabled;
            this.dischargeToCooldownPicture.Name = "dischargeToCooldownPicture";
            this.dischargeToCooldownPicture.TabStop = false;
            // 
            // cooldownToReChargePicture
            // 
            this.cooldownToReChargePicture.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.cooldownToReChargePicture, "cooldownToReChargePicture");
            this.cooldownToReChargePicture.Image = global::BelnoRo.Properties.Resources.StepDisabled;
            this.cooldownToReChargePicture.Name = "cooldownToReChargePicture";
            this.cooldownToReChargePicture.TabStop = false;
            // 
            // preChargePicture
            // 
            resources.ApplyResources(this.preChargePicture, "preChargePicture");
            this.preChargePicture.Image = global::BelnoRo.Properties.Resources.ChargeDisabled;
            this.preChargePicture.Name = "preChargePicture";
            this.preChargePicture.TabStop = false;
            // 
            // preChargeLabel
            // 
            this.preChargeLabel.AutoEllipsis = true;
            this.preChargeLabel.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.preChargeLabel, "preChargeLabel");
            this.preChargeLabel.ForeColor = System.Drawing.Color.FromArgb(245, 144, 0);
            this.preChargeLabel.Name = "preChargeLabel";
            // 
            // cycleRepresentationPanel
            // 
            resources.ApplyResources(this.cycleRepresentationPanel, "cycleRepresentationPanel");
            this.progressSteps.SetColumnSpan(this.cycleRepresentationPanel, 9);
            this.cycleRepresentationPanel.Name = "cycleRepresentationPanel";
            // 
            // waitForDischargeProgressBar
            // 
            this.waitForDischargeProgressBar.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.waitForDischargeProgressBar, "waitForDischargeProgressBar");
            this.waitForDischargeProgressBar.Name = "waitForDischargeProgressBar";
            // 
            // dischargingProgressBar
            // 
            this.dischargingProgressBar.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.dischargingProgressBar, "dischargingProgressBar");
            this.dischargingProgressBar.Name = "dischargingProgressBar";
            // 
            // cooldownProgressBar
            // 
            this.cooldownProgressBar.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.cooldownProgressBar, "cooldownProgressBar");
            this.cooldownProgressBar.Name = "cooldownProgressBar";
            // 
            // reChargeProgressBar
            // 
            this.reChargeProgressBar.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.reChargeProgressBar, "reChargeProgressBar");
            this.reChargeProgressBar.Name = "reChargeProgressBar";
            // 
            // preChargeProgressBar
            // 
            this.preChargeProgressBar.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            resources.ApplyResources(this.preChargeProgressBar, "preChargeProgressBar");
            this.preChargeProgressBar.Name = "preChargeProgressBar";
            // 
            // ProgressRepresentation
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressSteps);
            this.Name = "ProgressRepresentation";
            this.progressSteps.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.reChargePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cooldownPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dischargingPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.waitForDischargePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.preChargeToWaitForDischargePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.waitForDischargeToDischargePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dischargeToCooldownPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cooldownToReChargePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.preChargePicture)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel progressSteps;
        private System.Windows.Forms.PictureBox preChargeToWaitForDischargePicture;
        private System.Windows.Forms.PictureBox waitForDischargeToDischargePicture;
        private System.Windows.Forms.PictureBox dischargeToCooldownPicture;
        private System.Windows.Forms.PictureBox cooldownToReChargePicture;
        private System.Windows.Forms.PictureBox reChargePicture;
        private System.Windows.Forms.PictureBox cooldownPicture;
        private System.Windows.Forms.PictureBox dischargingPicture;
        private System.Windows.Forms.PictureBox waitForDischargePicture;
        private System.Windows.Forms.PictureBox preChargePicture;
        private System.Windows.Forms.Label reChargeLabel;
        private System.Windows.Forms.Label cooldownToReChargeLabel2;
        private System.Windows.Forms.Label cooldownLabel;
        private System.Windows.Forms.Label dischargeToCooldownLabel2;
        private System.Windows.Forms.Label dischargingLabel;
        private System.Windows.Forms.Label waitForDischargeToDischargeLabel2;
        private System.Windows.Forms.Label waitForDischargeLabel;
        private System.Windows.Forms.Label preChargeToWaitForDischargeLabel2;
        private System.Windows.Forms.Label preChargeLabel;
        private CycleRepresentationPanel cycleRepresentationPanel;
        private System.Windows.Forms.Label cooldownToReChargeLabel1;
        private System.Windows.Forms.Label dischargeToCooldownLabel1;
        private System.Windows.Forms.Label waitForDischargeToDischargeLabel1;
        private System.Windows.Forms.Label preChargeToWaitForDischargeLabel1;
        private System.Windows.Forms.ProgressBar preChargeProgressBar;
        private System.Windows.Forms.ProgressBar waitForDischargeProgressBar;
        private System.Windows.Forms.ProgressBar dischargingProgressBar;
        private System.Windows.Forms.ProgressBar cooldownProgressBar;
        private System.Windows.Forms.ProgressBar reChargeProgressBar;
    }
}
