namespace BelnoRo.UI.Helpers
{
    partial class FancyCheckbox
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FancyCheckbox));
            this.cbCheckBox = new System.Windows.Forms.CheckBox();
            this.lbDescription = new System.Windows.Forms.Label();
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbCheckBox
            // 
            resources.ApplyResources(this.cbCheckBox, "cbCheckBox");
            this.cbCheckBox.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.cbCheckBox.Name = "cbCheckBox";
            this.cbCheckBox.UseVisualStyleBackColor = true;
            // 
            // lbDescription
            // 
            resources.ApplyResources(this.lbDescription, "lbDescription");
            this.lbDescription.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Click += new System.EventHandler(this.lbDescription_Click);
            // 
            // tableLayout
            // 
            resources.ApplyResources(this.tableLayout, "tableLayout");
            this.tableLayout.Controls.Add(this.cbCheckBox, 0, 0);
            this.tableLayout.Controls.Add(this.lbDescription, 0, 1);
            this.tableLayout.Name = "tableLayout";
            // 
            // FancyCheckbox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayout);
            this.Name = "FancyCheckbox";
            this.tableLayout.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox cbCheckBox;
        private System.Windows.Forms.Label lbDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayout;
    }
}
