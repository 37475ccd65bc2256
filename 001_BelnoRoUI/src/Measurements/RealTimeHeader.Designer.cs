namespace BelnoRo.UI.Measurements
{
    partial class RealTimeHeader
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            try
            {
                if (disposing && ( components != null ))
                {
                    components.Dispose();
                }
                base.Dispose( disposing );
            }
            catch (System.InvalidOperationException)
            {

            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RealTimeHeader));
            this.rtlbChargerIdentification = new System.Windows.Forms.Label();
            this.copyContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtlbBatteryIdentification = new System.Windows.Forms.Label();
            this.lbChargerIdentification = new System.Windows.Forms.Label();
            this.lbBatteryIdentification = new System.Windows.Forms.Label();
            this.rtlbCurrentAction = new System.Windows.Forms.Label();
            this.lbCurrentAction = new System.Windows.Forms.Label();
            this.rtlbImpedance = new System.Windows.Forms.Label();
            this.lbImpedance = new System.Windows.Forms.Label();
            this.rtlbDuration = new System.Windows.Forms.Label();
            this.rtlbEnergy = new System.Windows.Forms.Label();
            this.rtlbCapacity = new System.Windows.Forms.Label();
            this.rtlbCurrent = new System.Windows.Forms.Label();
            this.rtlbVoltageOc = new System.Windows.Forms.Label();
            this.rtlbVoltageLoad = new System.Windows.Forms.Label();
            this.lbDuration = new System.Windows.Forms.Label();
            this.lbVoltageOc = new System.Windows.Forms.Label();
            this.lbCurrent = new System.Windows.Forms.Label();
            this.lbCapacity = new System.Windows.Forms.Label();
            this.lbEnergy = new System.Windows.Forms.Label();
            this.lbVoltageLoad = new System.Windows.Forms.Label();
            this.lbLastErrorIfAny = new Helpers.ClosableLabel();
            this.clearContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtlbApplication = new System.Windows.Forms.Label();
            this.lbApplication = new System.Windows.Forms.Label();
            this.rtlbBatteryProfile = new System.Windows.Forms.Label();
            this.lbBatteryProfile = new System.Windows.Forms.Label();
            this.copyContextMenu.SuspendLayout();
            this.clearContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtlbChargerIdentification
            // 
            resources.ApplyResources(this.rtlbChargerIdentification, "rtlbChargerIdentification");
            this.rtlbChargerIdentification.ContextMenuStrip = this.copyContextMenu;
            this.rtlbChargerIdentification.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbChargerIdentification.Name = "rtlbChargerIdentification";
            // 
            // copyContextMenu
            // 
            this.copyContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.copyContextMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(this.copyContextMenu, "copyContextMenu");
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // rtlbBatteryIdentification
            // 
            resources.ApplyResources(this.rtlbBatteryIdentification, "rtlbBatteryIdentification");
            this.rtlbBatteryIdentification.ContextMenuStrip = this.copyContextMenu;
            this.rtlbBatteryIdentification.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbBatteryIdentification.Name = "rtlbBatteryIdentification";
            // 
            // lbChargerIdentification
            // 
            resources.ApplyResources(this.lbChargerIdentification, "lbChargerIdentification");
            this.lbChargerIdentification.Name = "lbChargerIdentification";
            // 
            // lbBatteryIdentification
            // 
            resources.ApplyResources(this.lbBatteryIdentification, "lbBatteryIdentification");
            this.lbBatteryIdentification.Name = "lbBatteryIdentification";
            // 
            // rtlbCurrentAction
            // 
            resources.ApplyResources(this.rtlbCurrentAction, "rtlbCurrentAction");
            this.rtlbCurrentAction.ContextMenuStrip = this.copyContextMenu;
            this.rtlbCurrentAction.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbCurrentAction.Name = "rtlbCurrentAction";
            // 
            // lbCurrentAction
            // 
            resources.ApplyResources(this.lbCurrentAction, "lbCurrentAction");
            this.lbCurrentAction.Name = "lbCurrentAction";
            // 
            // rtlbImpedance
            // 
            resources.ApplyResources(this.rtlbImpedance, "rtlbImpedance");
            this.rtlbImpedance.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbImpedance.Name = "rtlbImpedance";
            // 
            // lbImpedance
            // 
            resources.ApplyResources(this.lbImpedance, "lbImpedance");
            this.lbImpedance.Name = "lbImpedance";
            // 
            // rtlbDuration
            // 
            resources.ApplyResources(this.rtlbDuration, "rtlbDuration");
            this.rtlbDuration.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbDuration.Name = "rtlbDuration";
            // 
            // rtlbEnergy
            // 
            resources.ApplyResources(this.rtlbEnergy, "rtlbEnergy");
            this.rtlbEnergy.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbEnergy.Name = "rtlbEnergy";
            // 
            // rtlbCapacity
            // 
            resources.ApplyResources(this.rtlbCapacity, "rtlbCapacity");
            this.rtlbCapacity.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbCapacity.Name = "rtlbCapacity";
            // 
            // rtlbCurrent
            // 
            resources.ApplyResources(this.rtlbCurrent, "rtlbCurrent");
            this.rtlbCurrent.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbCurrent.Name = "rtlbCurrent";
            // 
            // rtlbVoltageOc
            // 
            resources.ApplyResources(this.rtlbVoltageOc, "rtlbVoltageOc");
            this.rtlbVoltageOc.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbVoltageOc.Name = "rtlbVoltageOc";
            // 
            // rtlbVoltageLoad
            // 
            resources.ApplyResources(this.rtlbVoltageLoad, "rtlbVoltageLoad");
            this.rtlbVoltageLoad.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbVoltageLoad.Name = "rtlbVoltageLoad";
            // 
            // lbDuration
            // 
            resources.ApplyResources(this.lbDuration, "lbDuration");
            this.lbDuration.Name = "lbDuration";
            // 
            // lbVoltageOc
            // 
            resources.ApplyResources(this.lbVoltageOc, "lbVoltageOc");
            this.lbVoltageOc.Name = "lbVoltageOc";
            // 
            // lbCurrent
            // 
            resources.ApplyResources(this.lbCurrent, "lbCurrent");
            this.lbCurrent.Name = "lbCurrent";
            // 
            // lbCapacity
            // 
            resources.ApplyResources(this.lbCapacity, "lbCapacity");
            this.lbCapacity.Name = "lbCapacity";
            // 
            // lbEnergy
            // 
            resources.ApplyResources(this.lbEnergy, "lbEnergy");
            this.lbEnergy.Name = "lbEnergy";
            // 
            // lbVoltageLoad
            // 
            resources.ApplyResources(this.lbVoltageLoad, "lbVoltageLoad");
            this.lbVoltageLoad.Name = "lbVoltageLoad";
            // 
            // lbLastErrorIfAny
            // 
            resources.ApplyResources(this.lbLastErrorIfAny, "lbLastErrorIfAny");
            this.lbLastErrorIfAny.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbLastErrorIfAny.ContextMenuStrip = this.clearContextMenu;
            this.lbLastErrorIfAny.ForeColor = System.Drawing.Color.Red;
            this.lbLastErrorIfAny.Name = "lbLastErrorIfAny";
            // 
            // clearContextMenu
            // 
            this.clearContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearMessageToolStripMenuItem});
            this.clearContextMenu.Name = "clearContextMenu";
            resources.ApplyResources(this.clearContextMenu, "clearContextMenu");
            // 
            // clearMessageToolStripMenuItem
            // 
            this.clearMessageToolStripMenuItem.Name = "clearMessageToolStripMenuItem";
            resources.ApplyResources(this.clearMessageToolStripMenuItem, "clearMessageToolStripMenuItem");
            this.clearMessageToolStripMenuItem.Click += new System.EventHandler(this.clearMessageToolStripMenuItem_Click);
            // 
            // rtlbApplication
            // 
            resources.ApplyResources(this.rtlbApplication, "rtlbApplication");
            this.rtlbApplication.ContextMenuStrip = this.copyContextMenu;
            this.rtlbApplication.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbApplication.Name = "rtlbApplication";
            // 
            // lbApplication
            // 
            resources.ApplyResources(this.lbApplication, "lbApplication");
            this.lbApplication.Name = "lbApplication";
            // 
            // rtlbBatteryProfile
            // 
            resources.ApplyResources(this.rtlbBatteryProfile, "rtlbBatteryProfile");
            this.rtlbBatteryProfile.ContextMenuStrip = this.copyContextMenu;
            this.rtlbBatteryProfile.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.rtlbBatteryProfile.Name = "rtlbBatteryProfile";
            // 
            // lbBatteryProfile
            // 
            resources.ApplyResources(this.lbBatteryProfile, "lbBatteryProfile");
            this.lbBatteryProfile.Name = "lbBatteryProfile";
            // 
            // RealTimeHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rtlbApplication);
            this.Controls.Add(this.lbApplication);
            this.Controls.Add(this.rtlbBatteryProfile);
            this.Controls.Add(this.lbBatteryProfile);
            this.Controls.Add(this.lbLastErrorIfAny);
            this.Controls.Add(this.rtlbChargerIdentification);
            this.Controls.Add(this.rtlbBatteryIdentification);
            this.Controls.Add(this.lbChargerIdentification);
            this.Controls.Add(this.lbBatteryIdentification);
            this.Controls.Add(this.rtlbCurrentAction);
            this.Controls.Add(this.lbCurrentAction);
            this.Controls.Add(this.rtlbImpedance);
            this.Controls.Add(this.lbImpedance);
            this.Controls.Add(this.rtlbDuration);
            this.Controls.Add(this.rtlbEnergy);
            this.Controls.Add(this.rtlbCapacity);
            this.Controls.Add(this.rtlbCurrent);
            this.Controls.Add(this.rtlbVoltageOc);
            this.Controls.Add(this.rtlbVoltageLoad);
            this.Controls.Add(this.lbDuration);
            this.Controls.Add(this.lbVoltageOc);
            this.Controls.Add(this.lbCurrent);
            this.Controls.Add(this.lbCapacity);
            this.Controls.Add(this.lbEnergy);
            this.Controls.Add(this.lbVoltageLoad);
            this.Name = "RealTimeHeader";
            this.copyContextMenu.ResumeLayout(false);
            this.clearContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label rtlbChargerIdentification;
        private System.Windows.Forms.Label rtlbBatteryIdentification;
        private System.Windows.Forms.Label lbChargerIdentification;
        private System.Windows.Forms.Label lbBatteryIdentification;
        private System.Windows.Forms.Label rtlbCurrentAction;
        private System.Windows.Forms.Label lbCurrentAction;
        private System.Windows.Forms.Label rtlbImpedance;
        private System.Windows.Forms.Label lbImpedance;
        private System.Windows.Forms.Label rtlbDuration;
        private System.Windows.Forms.Label rtlbEnergy;
        private System.Windows.Forms.Label rtlbCapacity;
        private System.Windows.Forms.Label rtlbCurrent;
        private System.Windows.Forms.Label rtlbVoltageOc;
        private System.Windows.Forms.Label rtlbVoltageLoad;
        private System.Windows.Forms.Label lbDuration;
        private System.Windows.Forms.Label lbVoltageOc;
        private System.Windows.Forms.Label lbCurrent;
        private System.Windows.Forms.Label lbCapacity;
        private System.Windows.Forms.Label lbEnergy;
        private System.Windows.Forms.Label lbVoltageLoad;
        private Helpers.ClosableLabel lbLastErrorIfAny;
        private System.Windows.Forms.Label rtlbApplication;
        private System.Windows.Forms.Label lbApplication;
        private System.Windows.Forms.Label rtlbBatteryProfile;
        private System.Windows.Forms.Label lbBatteryProfile;
        private System.Windows.Forms.ContextMenuStrip copyContextMenu;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip clearContextMenu;
        private System.Windows.Forms.ToolStripMenuItem clearMessageToolStripMenuItem;
    }
}
