namespace BelnoRo.UI.Measurements
{
    internal partial class QuickTestResult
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickTestResult));
            this.rtlbBatteryProfile = new System.Windows.Forms.Label();
            this.lbBatteryProfile = new System.Windows.Forms.Label();
            this.rtlbBatteryIdentification = new System.Windows.Forms.Label();
            this.lbBatteryIdentification = new System.Windows.Forms.Label();
            this.gbProfileParameters = new System.Windows.Forms.GroupBox();
            this.gbQuickTestResult = new System.Windows.Forms.GroupBox();
            this.lbOverallResult = new System.Windows.Forms.Label();
            this.lbMaximumInternalResistance = new System.Windows.Forms.Label();
            this.rtlbMaximumInternalResistance = new System.Windows.Forms.Label();
            this.lbInternalResistance = new System.Windows.Forms.Label();
            this.rtlbInternalResistance = new System.Windows.Forms.Label();
            this.lbMaximumImpedance = new System.Windows.Forms.Label();
            this.rtlbMaximumImpedance = new System.Windows.Forms.Label();
            this.lbImpedanceResult = new System.Windows.Forms.Label();
            this.rtlbImpedanceResult = new System.Windows.Forms.Label();
            this.btClose = new System.Windows.Forms.Button();
            this.btSaveResult = new System.Windows.Forms.Button();
            this.btSavePDF = new System.Windows.Forms.Button();
            this.gbProfileParameters.SuspendLayout();
            this.gbQuickTestResult.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtlbBatteryProfile
            // 
            resources.ApplyResources(this.rtlbBatteryProfile, "rtlbBatteryProfile");
            this.rtlbBatteryProfile.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbBatteryProfile.Name = "rtlbBatteryProfile";
            // 
            // lbBatteryProfile
            // 
            resources.ApplyResources(this.lbBatteryProfile, "lbBatteryProfile");
            this.lbBatteryProfile.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbBatteryProfile.Name = "lbBatteryProfile";
            // 
            // rtlbBatteryIdentification
            // 
            resources.ApplyResources(this.rtlbBatteryIdentification, "rtlbBatteryIdentification");
            this.rtlbBatteryIdentification.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbBatteryIdentification.Name = "rtlbBatteryIdentification";
            // 
            // lbBatteryIdentification
            // 
            resources.ApplyResources(this.lbBatteryIdentification, "lbBatteryIdentification");
            this.lbBatteryIdentification.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbBatteryIdentification.Name = "lbBatteryIdentification";
            // 
            // gbProfileParameters
            // 
            resources.ApplyResources(this.gbProfileParameters, "gbProfileParameters");
            this.gbProfileParameters.Controls.Add(this.lbBatteryIdentification);
            this.gbProfileParameters.Controls.Add(this.rtlbBatteryProfile);
            this.gbProfileParameters.Controls.Add(this.rtlbBatteryIdentification);
            this.gbProfileParameters.Controls.Add(this.lbBatteryProfile);
            this.gbProfileParameters.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbProfileParameters.Name = "gbProfileParameters";
            this.gbProfileParameters.TabStop = false;
            // 
            // gbQuickTestResult
            // 
            this.gbQuickTestResult.Controls.Add(this.lbOverallResult);
            this.gbQuickTestResult.Controls.Add(this.lbMaximumInternalResistance);
            this.gbQuickTestResult.Controls.Add(this.rtlbMaximumInternalResistance);
            this.gbQuickTestResult.Controls.Add(this.lbInternalResistance);
            this.gbQuickTestResult.Controls.Add(this.rtlbInternalResistance);
            this.gbQuickTestResult.Controls.Add(this.lbMaximumImpedance);
            this.gbQuickTestResult.Controls.Add(this.rtlbMaximumImpedance);
            this.gbQuickTestResult.Controls.Add(this.lbImpedanceResult);
            this.gbQuickTestResult.Controls.Add(this.rtlbImpedanceResult);
            this.gbQuickTestResult.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.gbQuickTestResult, "gbQuickTestResult");
            this.gbQuickTestResult.Name = "gbQuickTestResult";
            this.gbQuickTestResult.TabStop = false;
            // 
            // lbOverallResult
            // 
            resources.ApplyResources(this.lbOverallResult, "lbOverallResult");
            this.lbOverallResult.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lbOverallResult.Name = "lbOverallResult";
            // 
            // lbMaximumInternalResistance
            // 
            resources.ApplyResources(this.lbMaximumInternalResistance, "lbMaximumInternalResistance");
            this.lbMaximumInternalResistance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbMaximumInternalResistance.Name = "lbMaximumInternalResistance";
            // 
            // rtlbMaximumInternalResistance
            // 
            resources.ApplyResources(this.rtlbMaximumInternalResistance, "rtlbMaximumInternalResistance");
            this.rtlbMaximumInternalResistance.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbMaximumInternalResistance.Name = "rtlbMaximumInternalResistance";
            // 
            // lbInternalResistance
            // 
            resources.ApplyResources(this.lbInternalResistance, "lbInternalResistance");
            this.lbInternalResistance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbInternalResistance.Name = "lbInternalResistance";
            // 
            // rtlbInternalResistance
            // 
            resources.ApplyResources(this.rtlbInternalResistance, "rtlbInternalResistance");
            this.rtlbInternalResistance.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbInternalResistance.Name = "rtlbInternalResistance";
            // 
            // lbMaximumImpedance
            // 
            resources.ApplyResources(this.lbMaximumImpedance, "lbMaximumImpedance");
            this.lbMaximumImpedance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbMaximumImpedance.Name = "lbMaximumImpedance";
            // 
            // rtlbMaximumImpedance
            // 
            resources.ApplyResources(this.rtlbMaximumImpedance, "rtlbMaximumImpedance");
            this.rtlbMaximumImpedance.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbMaximumImpedance.Name = "rtlbMaximumImpedance";
            // 
            // lbImpedanceResult
            // 
            resources.ApplyResources(this.lbImpedanceResult, "lbImpedanceResult");
            this.lbImpedanceResult.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbImpedanceResult.Name = "lbImpedanceResult";
            // 
            // rtlbImpedanceResult
            // 
            resources.ApplyResources(this.rtlbImpedanceResult, "rtlbImpedanceResult");
            this.rtlbImpedanceResult.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbImpedanceResult.Name = "rtlbImpedanceResult";
            // 
            // btClose
            // 
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.Name = "btClose";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btSaveResult
            // 
            resources.ApplyResources(this.btSaveResult, "btSaveResult");
            this.btSaveResult.Name = "btSaveResult";
            this.btSaveResult.UseVisualStyleBackColor = true;
            this.btSaveResult.Click += new System.EventHandler(this.btSaveResult_Click);
            // 
            // btSavePDF
            // 
            resources.ApplyResources(this.btSavePDF, "btSavePDF");
            this.btSavePDF.Name = "btSavePDF";
            this.btSavePDF.UseVisualStyleBackColor = true;
            this.btSavePDF.Click += new System.EventHandler(this.btSavePDF_Click);
            // 
            // QuickTestResult
            // 
            this.AcceptButton = this.btClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.Controls.Add(this.btSavePDF);
            this.Controls.Add(this.btSaveResult);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.gbQuickTestResult);
            this.Controls.Add(this.gbProfileParameters);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuickTestResult";
            this.ShowInTaskbar = false;
            this.gbProfileParameters.ResumeLayout(false);
            this.gbProfileParameters.PerformLayout();
            this.gbQuickTestResult.ResumeLayout(false);
            this.gbQuickTestResult.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label rtlbBatteryProfile;
        private System.Windows.Forms.Label lbBatteryProfile;
        private System.Windows.Forms.Label rtlbBatteryIdentification;
        private System.Windows.Forms.Label lbBatteryIdentification;
        private System.Windows.Forms.GroupBox gbProfileParameters;
        private System.Windows.Forms.GroupBox gbQuickTestResult;
        private System.Windows.Forms.Label lbImpedanceResult;
        private System.Windows.Forms.Label rtlbImpedanceResult;
        private System.Windows.Forms.Label lbMaximumInternalResistance;
        private System.Windows.Forms.Label rtlbMaximumInternalResistance;
        private System.Windows.Forms.Label lbInternalResistance;
        private System.Windows.Forms.Label rtlbInternalResistance;
        private System.Windows.Forms.Label lbMaximumImpedance;
        private System.Windows.Forms.Label rtlbMaximumImpedance;
        private System.Windows.Forms.Label lbOverallResult;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.Button btSaveResult;
        private System.Windows.Forms.Button btSavePDF;
    }
}
