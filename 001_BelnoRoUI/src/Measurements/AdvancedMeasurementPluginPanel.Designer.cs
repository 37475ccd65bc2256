using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    partial class AdvancedMeasurementPluginPanel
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
            this.Label = new System.Windows.Forms.Label();
            this.RadioButton = new System.Windows.Forms.RadioButton();
            this.PictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // Label
            // 
            this.Label.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            |System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            this.Label.AutoSize = true;
            this.Label.Location = new System.Drawing.Point(98, 29);
            this.Label.MaximumSize = new System.Drawing.Size(424, 0);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(107, 15);
            this.Label.TabIndex = 11;
            this.Label.Text = "Plugin Description";
            // 
            // RadioButton
            // 
            this.RadioButton.AutoSize = true;
            this.RadioButton.Checked = true;
            this.RadioButton.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.RadioButton.Location = new System.Drawing.Point(3, 3);
            this.RadioButton.Name = "RadioButton";
            this.RadioButton.Size = new System.Drawing.Size(97, 19);
            this.RadioButton.TabIndex = 10;
            this.RadioButton.TabStop = true;
            this.RadioButton.Text = "Plugin Name";
            this.RadioButton.UseVisualStyleBackColor = true;
            // 
            // PictureBox
            // 
            this.PictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBox.Location = new System.Drawing.Point(3, 28);
            this.PictureBox.Name = "PictureBox";
            this.PictureBox.Size = new System.Drawing.Size(89, 71);
            this.PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PictureBox.TabIndex = 12;
            this.PictureBox.TabStop = false;
            // 
            // AdvancedMeasurementPluginPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PictureBox);
            this.Controls.Add(this.Label);
            this.Controls.Add(this.RadioButton);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AdvancedMeasurementPluginPanel";
            this.Size = new System.Drawing.Size(464, 103);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
