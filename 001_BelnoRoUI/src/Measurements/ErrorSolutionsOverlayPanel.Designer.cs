namespace BelnoRo.UI.Measurements
{
    public sealed partial class ErrorSolutionsOverlayPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorSolutionsOverlayPanel));
            this.errorSolutionItemView = new ErrorSolutionItemView();
            this.innerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // innerPanel
            // 
            this.innerPanel.Controls.Add(this.errorSolutionItemView);
            resources.ApplyResources(this.innerPanel, "innerPanel");
            // 
            // errorSolutionItemView
            // 
            resources.ApplyResources(this.errorSolutionItemView, "errorSolutionItemView");
            this.errorSolutionItemView.Name = "errorSolutionItemView";
            // 
            // ErrorSolutionsOverlayPanel
            // 
            this.AcceptText = "Redo Test";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelVisisble = false;
            this.DeclineText = "Stop Test";
            this.HeaderForeColor = System.Drawing.Color.Red;
            this.Name = "ErrorSolutionsOverlayPanel";
            this.innerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ErrorSolutionItemView errorSolutionItemView;
    }
}
