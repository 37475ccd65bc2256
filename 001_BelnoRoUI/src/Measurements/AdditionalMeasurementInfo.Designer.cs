using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    partial class AdditionalMeasurementInfo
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalMeasurementInfo));
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.txtAdditionalText = new System.Windows.Forms.RichTextBox();
            this.gbAdditionalText = new System.Windows.Forms.GroupBox();
            this.gbAdditionalImage = new System.Windows.Forms.GroupBox();
            this.btRemoveImage = new System.Windows.Forms.Button();
            this.picBoxAdditionalImage = new System.Windows.Forms.PictureBox();
            this.btAddImage = new System.Windows.Forms.Button();
            this.gbAdditionalText.SuspendLayout();
            this.gbAdditionalImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxAdditionalImage)).BeginInit();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // txtAdditionalText
            // 
            resources.ApplyResources(this.txtAdditionalText, "txtAdditionalText");
            this.txtAdditionalText.Name = "txtAdditionalText";
            // 
            // gbAdditionalText
            // 
            this.gbAdditionalText.Controls.Add(this.txtAdditionalText);
            this.gbAdditionalText.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.gbAdditionalText, "gbAdditionalText");
            this.gbAdditionalText.Name = "gbAdditionalText";
            this.gbAdditionalText.TabStop = false;
            // 
            // gbAdditionalImage
            // 
            this.gbAdditionalImage.Controls.Add(this.btRemoveImage);
            this.gbAdditionalImage.Controls.Add(this.picBoxAdditionalImage);
            this.gbAdditionalImage.Controls.Add(this.btAddImage);
            this.gbAdditionalImage.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.gbAdditionalImage, "gbAdditionalImage");
            this.gbAdditionalImage.Name = "gbAdditionalImage";
            this.gbAdditionalImage.TabStop = false;
            // 
            // btRemoveImage
            // 
            this.btRemoveImage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btRemoveImage, "btRemoveImage");
            this.btRemoveImage.Name = "btRemoveImage";
            this.btRemoveImage.UseVisualStyleBackColor = true;
            this.btRemoveImage.Click += new System.EventHandler(this.btRemoveImage_Click);
            // 
            // picBoxAdditionalImage
            // 
            this.picBoxAdditionalImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.picBoxAdditionalImage, "picBoxAdditionalImage");
            this.picBoxAdditionalImage.Name = "picBoxAdditionalImage";
            this.picBoxAdditionalImage.TabStop = false;
            this.picBoxAdditionalImage.Tag = "The additional picture for this measurement";
            // 
            // btAddImage
            // 
            this.btAddImage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btAddImage, "btAddImage");
            this.btAddImage.Name = "btAddImage";
            this.btAddImage.UseVisualStyleBackColor = true;
            this.btAddImage.Click += new System.EventHandler(this.btAddImage_Click);
            // 
            // AdditionalMeasurementInfo
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.gbAdditionalImage);
            this.Controls.Add(this.gbAdditionalText);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "AdditionalMeasurementInfo";
            this.ShowInTaskbar = false;
            this.gbAdditionalText.ResumeLayout(false);
            this.gbAdditionalImage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxAdditionalImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.RichTextBox txtAdditionalText;
        private System.Windows.Forms.GroupBox gbAdditionalText;
        private System.Windows.Forms.GroupBox gbAdditionalImage;
        private System.Windows.Forms.Button btRemoveImage;
        private System.Windows.Forms.PictureBox picBoxAdditionalImage;
        private System.Windows.Forms.Button btAddImage;
    }
}
