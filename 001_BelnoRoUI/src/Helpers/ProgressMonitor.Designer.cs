namespace BelnoRo.UI.Helpers
{
    partial class ProgressMonitor
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lbUpdateText;
        private System.Windows.Forms.ProgressBar pbPleaseWait;
        private System.Windows.Forms.Timer backupTimeoutTimer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressMonitor));
            lbUpdateText = new System.Windows.Forms.Label();
            pbPleaseWait = new System.Windows.Forms.ProgressBar();
            backupTimeoutTimer = new System.Windows.Forms.Timer(components);
            innerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // innerPanel
            // 
            innerPanel.Controls.Add(lbUpdateText);
            innerPanel.Controls.Add(pbPleaseWait);
            resources.ApplyResources(innerPanel, "innerPanel");
            // 
            // lbUpdateText
            // 
            resources.ApplyResources(lbUpdateText, "lbUpdateText");
            lbUpdateText.Name = "lbUpdateText";
            // 
            // pbPleaseWait
            // 
            resources.ApplyResources(pbPleaseWait, "pbPleaseWait");
            pbPleaseWait.Name = "pbPleaseWait";
            pbPleaseWait.Step = 1;
            // 
            // backupTimeoutTimer
            // 
            backupTimeoutTimer.Interval = 2000;
            backupTimeoutTimer.Tick += new System.EventHandler(backupTimeoutTimer_Tick);
            // 
            // ProgressMonitor
            // 
            AcceptVisisble = false;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            CancelVisisble = false;
            DeclineVisisble = false;
            this.Name = "ProgressMonitor";
            resources.ApplyResources(this, "$this");
            Title = "Please Wait...";
            innerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
