using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    partial class CycleRepresentationPanel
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CycleRepresentationPanel));
            this.lbCycleCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbCycleCount
            // 
            resources.ApplyResources(this.lbCycleCount, "lbCycleCount");
            this.lbCycleCount.BackColor = System.Drawing.Color.FromArgb(0, 68, 123);
            this.lbCycleCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbCycleCount.ForeColor = System.Drawing.Color.FromArgb(245, 144, 0);
            this.lbCycleCount.Name = "lbCycleCount";
            // 
            // CycleRepresentationPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::BelnoRo.Properties.Resources.CycleDisabled;
            this.Controls.Add(this.lbCycleCount);
            this.Name = "CycleRepresentationPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lbCycleCount;
    }
}
