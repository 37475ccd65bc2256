namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    partial class ApplicationPreferences
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationPreferences));
            this.tvSettingsOverview = new System.Windows.Forms.TreeView();
            this.settingsPanel = new System.Windows.Forms.Panel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.btTestRun = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tvSettingsOverview
            // 
            resources.ApplyResources(this.tvSettingsOverview, "tvSettingsOverview");
            this.tvSettingsOverview.Name = "tvSettingsOverview";
            this.tvSettingsOverview.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvSettingsOverview_NodeMouseClick);
            // 
            // settingsPanel
            // 
            resources.ApplyResources(this.settingsPanel, "settingsPanel");
            this.settingsPanel.Name = "settingsPanel";
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btSave
            // 
            resources.ApplyResources(this.btSave, "btSave");
            this.btSave.Name = "btSave";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btTestRun
            // 
            this.btTestRun.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btTestRun, "btTestRun");
            this.btTestRun.Name = "btTestRun";
            this.btTestRun.UseVisualStyleBackColor = true;
            this.btTestRun.Click += new System.EventHandler(this.btTestRun_Click);
            // 
            // ApplicationPreferences
            // 
            this.AcceptButton = this.btSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.btTestRun);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.settingsPanel);
            this.Controls.Add(this.tvSettingsOverview);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationPreferences";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView tvSettingsOverview;
        private System.Windows.Forms.Panel settingsPanel;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btSave;
        private System.Windows.Forms.Button btTestRun;
    }
}
