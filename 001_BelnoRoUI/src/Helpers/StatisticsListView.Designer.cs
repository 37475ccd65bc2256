using BelnoRo.Core.GUI;

namespace BelnoRo.UI.Helpers
{
    partial class StatisticsListView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatisticsListView));
            this.groupBox = new CustomGroupBox();
            this.lvStats = new CustomListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chValue = new System.Windows.Forms.ColumnHeader();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.lvStats);
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // lvStats
            // 
            this.lvStats.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvStats.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chValue});
            resources.ApplyResources(this.lvStats, "lvStats");
            this.lvStats.FullRowSelect = true;
            this.lvStats.GridLines = true;
            this.lvStats.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvStats.HideSelection = false;
            this.lvStats.Name = "lvStats";
            this.lvStats.UseCompatibleStateImageBehavior = false;
            this.lvStats.View = System.Windows.Forms.View.Details;
            // 
            // chName
            // 
            resources.ApplyResources(this.chName, "chName");
            // 
            // chValue
            // 
            resources.ApplyResources(this.chValue, "chValue");
            // 
            // StatisticsListView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(340, 0);
            this.Name = "StatisticsListView";
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private CustomGroupBox groupBox;
        private CustomListView lvStats;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chValue;
    }
}
