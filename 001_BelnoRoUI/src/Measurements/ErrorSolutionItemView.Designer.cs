namespace BelnoRo.UI.Measurements
{
    partial class ErrorSolutionItemView
    {
        private System.ComponentModel.IContainer components = null;
        private Helpers.GrowLabel lbHeader;
        private Helpers.GrowLabel lbInfoField1;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorSolutionItemView));
            this.lbHeader = new BelnoRo.UI.Helpers.GrowLabel();
            this.lbInfoField1 = new BelnoRo.UI.Helpers.GrowLabel();
            this.SuspendLayout();
            // 
            // lbHeader
            // 
            resources.ApplyResources(this.lbHeader, "lbHeader");
            this.lbHeader.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbHeader.Name = "lbHeader";
            // 
            // lbInfoField1
            // 
            resources.ApplyResources(this.lbInfoField1, "lbInfoField1");
            this.lbInfoField1.Name = "lbInfoField1";
            // 
            // ErrorSolutionItemView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbInfoField1);
            this.Controls.Add(this.lbHeader);
            this.Name = "ErrorSolutionItemView";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
