namespace BelnoRo.UI.Devices
{
    partial class DeviceSetupForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSetupForm));
            this.buttonDone = new System.Windows.Forms.Button();
            this.labelDischargers = new System.Windows.Forms.Label();
            this.comboBoxDischargers = new System.Windows.Forms.ComboBox();
            this.labelChargers = new System.Windows.Forms.Label();
            this.comboBoxChargers = new System.Windows.Forms.ComboBox();
            this.buttonGroup = new System.Windows.Forms.Button();
            this.listViewGroups = new System.Windows.Forms.ListView();
            this.columnHeaderAnalyser = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderChargerController = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonDone, "buttonDone");
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.UseVisualStyleBackColor = true;
            this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
            // 
            // labelDischargers
            // 
            resources.ApplyResources(this.labelDischargers, "labelDischargers");
            this.labelDischargers.Name = "labelDischargers";
            // 
            // comboBoxDischargers
            // 
            this.comboBoxDischargers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDischargers.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDischargers, "comboBoxDischargers");
            this.comboBoxDischargers.Name = "comboBoxDischargers";
            // 
            // labelChargers
            // 
            resources.ApplyResources(this.labelChargers, "labelChargers");
            this.labelChargers.Name = "labelChargers";
            // 
            // comboBoxChargers
            // 
            this.comboBoxChargers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxChargers.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxChargers, "comboBoxChargers");
            this.comboBoxChargers.Name = "comboBoxChargers";
            // 
            // buttonGroup
            // 
            this.buttonGroup.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonGroup, "buttonGroup");
            this.buttonGroup.Name = "buttonGroup";
            this.buttonGroup.UseVisualStyleBackColor = true;
            this.buttonGroup.Click += new System.EventHandler(this.buttonGroup_Click);
            // 
            // listViewGroups
            // 
            this.listViewGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderAnalyser,
            this.columnHeaderChargerController});
            this.listViewGroups.FullRowSelect = true;
            this.listViewGroups.GridLines = true;
            this.listViewGroups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.listViewGroups, "listViewGroups");
            this.listViewGroups.Name = "listViewGroups";
            this.listViewGroups.UseCompatibleStateImageBehavior = false;
            this.listViewGroups.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderAnalyser
            // 
            resources.ApplyResources(this.columnHeaderAnalyser, "columnHeaderAnalyser");
            // 
            // columnHeaderChargerController
            // 
            resources.ApplyResources(this.columnHeaderChargerController, "columnHeaderChargerController");
            // 
            // DeviceSetupForm
            // 
            this.AcceptButton = this.buttonDone;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonDone;
            this.Controls.Add(this.listViewGroups);
            this.Controls.Add(this.buttonGroup);
            this.Controls.Add(this.comboBoxChargers);
            this.Controls.Add(this.labelChargers);
            this.Controls.Add(this.comboBoxDischargers);
            this.Controls.Add(this.labelDischargers);
            this.Controls.Add(this.buttonDone);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSetupForm";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DeviceSetupForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.Label labelDischargers;
        private System.Windows.Forms.ComboBox comboBoxDischargers;
        private System.Windows.Forms.Label labelChargers;
        private System.Windows.Forms.ComboBox comboBoxChargers;
        private System.Windows.Forms.Button buttonGroup;
        private System.Windows.Forms.ListView listViewGroups;
        private System.Windows.Forms.ColumnHeader columnHeaderAnalyser;
        private System.Windows.Forms.ColumnHeader columnHeaderChargerController;
    }
}
