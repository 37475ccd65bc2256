using System.ComponentModel;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Measurements
{
    partial class OverlayPanel
    {
        #region Variabelen

        /// <summary>
        /// Variabele die de designer gebruikt. 
        /// </summary>
        private IContainer components = null;

        private ClosableGrowLabel lbHeader;
        private System.Windows.Forms.TableLayoutPanel tableLayout;
        private System.Windows.Forms.TableLayoutPanel buttonTableLayout;
        private System.Windows.Forms.Button btDecline;
        private System.Windows.Forms.Button btAccept;
        private System.Windows.Forms.Button btCancel;
        public System.Windows.Forms.Panel innerPanel;

        #endregion

        #region Destructor

        /// <summary>
        /// Overschreven methode die de stoppende en bezige methodes opruimt.
        /// </summary>
        /// <param name="disposing">Of het om een operatie gaat die complete stop is.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer gegenereerde code

        /// <summary>
        /// Benodigde methode voor de designer—
        /// niet aanpassen met de editor-code. 
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverlayPanel));
            this.tableLayout               = new System.Windows.Forms.TableLayoutPanel();
            this.buttonTableLayout         = new System.Windows.Forms.TableLayoutPanel();
            this.btDecline                 = new System.Windows.Forms.Button();
            this.btAccept                  = new System.Windows.Forms.Button();
            this.btCancel                  = new System.Windows.Forms.Button();
            this.innerPanel                = new System.Windows.Forms.Panel();
            this.lbHeader                  = new ClosableGrowLabel();
            this.tableLayout.SuspendLayout();
            this.buttonTableLayout.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.tableLayout, "tableLayout");
            this.tableLayout.Controls.Add(this.lbHeader,          0, 0);
            this.tableLayout.Controls.Add(this.buttonTableLayout, 0, 2);
            this.tableLayout.Controls.Add(this.innerPanel       , 0, 1);
            this.tableLayout.Name = "tableLayout";

            resources.ApplyResources(this.buttonTableLayout, "buttonTableLayout");
            this.buttonTableLayout.Controls.Add(this.btDecline, 3, 0);
            this.buttonTableLayout.Controls.Add(this.btAccept , 2, 0);
            this.buttonTableLayout.Controls.Add(this.btCancel , 1, 0);
            this.buttonTableLayout.Name = "buttonTableLayout";

            resources.ApplyResources(this.btDecline, "btDecline");
            this.btDecline.ForeColor = System.Drawing.Color.Red;
            this.btDecline.Name = "btDecline";
            this.btDecline.UseVisualStyleBackColor = true;
            this.btDecline.Click += new System.EventHandler(this.OnButtonClicked);

            resources.ApplyResources(this.btAccept, "btAccept");
            this.btAccept.ForeColor = System.Drawing.Color.Green;
            this.btAccept.Name = "btAccept";
            this.btAccept.UseVisualStyleBackColor = true;
            this.btAccept.Click += new System.EventHandler(this.OnButtonClicked);

            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.OnButtonClicked);

            resources.ApplyResources(this.innerPanel, "innerPanel");
            this.innerPanel.Name = "innerPanel";

            resources.ApplyResources(this.lbHeader, "lbHeader");
            this.lbHeader.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbHeader.Name = "lbHeader";

            // 
            // OverlayPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayout);
            this.DoubleBuffered = true;
            this.Name = "OverlayPanel";
            this.tableLayout.ResumeLayout(false);
            this.tableLayout.PerformLayout();
            this.buttonTableLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
