namespace BelnoRo.UI.Measurements.BlockingActionUI
{
    partial class FirmwareUpdateOverlayPanel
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUpdateOverlayPanel));
            this.cbStartArguments = new System.Windows.Forms.ComboBox();
            this.innerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // innerPanel
            // 
            this.innerPanel.Controls.Add(this.cbStartArguments);
            resources.ApplyResources(this.innerPanel, "innerPanel");
            // 
            // cbStartArguments
            // 
            this.cbStartArguments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStartArguments.FormattingEnabled = true;
            resources.ApplyResources(this.cbStartArguments, "cbStartArguments");
            this.cbStartArguments.Name = "cbStartArguments";
            this.cbStartArguments.SelectedIndexChanged += new System.EventHandler(this.cbStartArguments_SelectedIndexChanged);
            // 
            // FirmwareUpdateOverlayPanel
            // 
            this.AcceptText = "Update";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DeclineText = "Close";
            this.DeclineVisisble = false;
            this.Name = "FirmwareUpdateOverlayPanel";
            this.Title = "Select Battery Profile";
            this.innerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cbStartArguments;
    }
}
