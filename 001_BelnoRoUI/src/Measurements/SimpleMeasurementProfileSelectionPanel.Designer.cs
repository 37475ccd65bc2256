using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    partial class SimpleMeasurementProfileSelectionPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleMeasurementProfileSelectionPanel));
            gbMeasurementParameters = new System.Windows.Forms.GroupBox();
            lbTestType = new System.Windows.Forms.Label();
            lbChargers = new System.Windows.Forms.Label();
            lboxTestTypes = new System.Windows.Forms.ListBox();
            lboxChargers = new System.Windows.Forms.ListBox();
            lbQuickTest = new System.Windows.Forms.Label();
            gbBatteryProfile = new System.Windows.Forms.GroupBox();
            btBatteryNotListed = new System.Windows.Forms.Button();
            lboxBatteries = new System.Windows.Forms.ListBox();
            lbLoopTroughSteps = new System.Windows.Forms.Label();
            lboxDischargeSteps = new System.Windows.Forms.ListView();
            chStep = new System.Windows.Forms.ColumnHeader();
            chEndCondition = new System.Windows.Forms.ColumnHeader();
            gbDischargeProfile = new System.Windows.Forms.GroupBox();
            gbMeasurementParameters.SuspendLayout();
            gbBatteryProfile.SuspendLayout();
            gbDischargeProfile.SuspendLayout();
            SuspendLayout();
            // 
            // gbMeasurementParameters
            // 
            resources.ApplyResources(gbMeasurementParameters, "gbMeasurementParameters");
            gbMeasurementParameters.Controls.Add(lbTestType);
            gbMeasurementParameters.Controls.Add(lbChargers);
            gbMeasurementParameters.Controls.Add(lboxTestTypes);
            gbMeasurementParameters.Controls.Add(lboxChargers);
            gbMeasurementParameters.ForeColor = System.Drawing.SystemColors.HotTrack;
            gbMeasurementParameters.Name = "gbMeasurementParameters";
            gbMeasurementParameters.TabStop = false;
            // 
            // lbTestType
            // 
            resources.ApplyResources(lbTestType, "lbTestType");
            lbTestType.ForeColor = System.Drawing.SystemColors.ControlText;
            lbTestType.Name = "lbTestType";
            // 
            // lbChargers
            // 
            resources.ApplyResources(lbChargers, "lbChargers");
            lbChargers.ForeColor = System.Drawing.SystemColors.ControlText;
            lbChargers.Name = "lbChargers";
            // 
            // lboxTestTypes
            // 
            resources.ApplyResources(lboxTestTypes, "lboxTestTypes");
            lboxTestTypes.FormattingEnabled = true;
            lboxTestTypes.Name = "lboxTestTypes";
            lboxTestTypes.SelectedIndexChanged += lboxApplications_SelectedIndexChanged;
            lboxTestTypes.DoubleClick += lboxTestTypes_DoubleClick;
            // 
            // lboxChargers
            // 
            resources.ApplyResources(lboxChargers, "lboxChargers");
            lboxChargers.FormattingEnabled = true;
            lboxChargers.Name = "lboxChargers";
            lboxChargers.SelectedIndexChanged += lboxChargers_SelectedIndexChanged;
            lboxChargers.DoubleClick += lboxChargers_DoubleClick;
            // 
            // lbQuickTest
            // 
            resources.ApplyResources(lbQuickTest, "lbQuickTest");
            lbQuickTest.ForeColor = System.Drawing.SystemColors.ControlText;
            lbQuickTest.Name = "lbQuickTest";
            // 
            // gbBatteryProfile
            // 
            resources.ApplyResources(gbBatteryProfile, "gbBatteryProfile");
            gbBatteryProfile.Controls.Add(btBatteryNotListed);
            gbBatteryProfile.Controls.Add(lboxBatteries);
            gbBatteryProfile.ForeColor = System.Drawing.SystemColors.HotTrack;
            gbBatteryProfile.Name = "gbBatteryProfile";
            gbBatteryProfile.TabStop = false;
            // 
            // btBatteryNotListed
            // 
            resources.ApplyResources(btBatteryNotListed, "btBatteryNotListed");
            btBatteryNotListed.ForeColor = System.Drawing.SystemColors.ControlText;
            btBatteryNotListed.Name = "btBatteryNotListed";
            btBatteryNotListed.UseVisualStyleBackColor = true;
            // 
            // lboxBatteries
            // 
            resources.ApplyResources(lboxBatteries, "lboxBatteries");
            lboxBatteries.FormattingEnabled = true;
            lboxBatteries.Name = "lboxBatteries";
            lboxBatteries.SelectedIndexChanged += lboxBatteries_SelectedIndexChanged;
            lboxBatteries.DoubleClick += lboxBatteries_DoubleClick;
            // 
            // lbLoopTroughSteps
            // 
            resources.ApplyResources(lbLoopTroughSteps, "lbLoopTroughSteps");
            lbLoopTroughSteps.ForeColor = System.Drawing.Color.Green;
            lbLoopTroughSteps.Name = "lbLoopTroughSteps";
            // 
            // lboxDischargeSteps
            // 
            resources.ApplyResources(lboxDischargeSteps, "lboxDischargeSteps");
            lboxDischargeSteps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { chStep, chEndCondition });
            lboxDischargeSteps.FullRowSelect = true;
            lboxDischargeSteps.GridLines = true;
            lboxDischargeSteps.HideSelection = false;
            lboxDischargeSteps.MultiSelect = false;
            lboxDischargeSteps.Name = "lboxDischargeSteps";
            lboxDischargeSteps.UseCompatibleStateImageBehavior = false;
            lboxDischargeSteps.View = System.Windows.Forms.View.Details;
            // 
            // chStep
            // 
            resources.ApplyResources(chStep, "chStep");
            // 
            // chEndCondition
            // 
            resources.ApplyResources(chEndCondition, "chEndCondition");
            // 
            // gbDischargeProfile
            // 
            resources.ApplyResources(gbDischargeProfile, "gbDischargeProfile");
            gbDischargeProfile.Controls.Add(lboxDischargeSteps);
            gbDischargeProfile.Controls.Add(lbLoopTroughSteps);
            gbDischargeProfile.ForeColor = System.Drawing.SystemColors.HotTrack;
            gbDischargeProfile.Name = "gbDischargeProfile";
            gbDischargeProfile.TabStop = false;
            // 
            // SimpleMeasurementProfileSelectionPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(gbDischargeProfile);
            Controls.Add(gbMeasurementParameters);
            Controls.Add(gbBatteryProfile);
            Controls.Add(lbQuickTest);
            Name = "SimpleMeasurementProfileSelectionPanel";
            gbMeasurementParameters.ResumeLayout(false);
            gbMeasurementParameters.PerformLayout();
            gbBatteryProfile.ResumeLayout(false);
            gbDischargeProfile.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbMeasurementParameters;
        private System.Windows.Forms.Label lbTestType;
        private System.Windows.Forms.Label lbChargers;
        private System.Windows.Forms.ListBox lboxTestTypes;
        private System.Windows.Forms.ListBox lboxChargers;
        private System.Windows.Forms.GroupBox gbBatteryProfile;
        private System.Windows.Forms.ListBox lboxBatteries;
        private System.Windows.Forms.Label lbLoopTroughSteps;
        private System.Windows.Forms.ListView lboxDischargeSteps;
        private System.Windows.Forms.ColumnHeader chStep;
        private System.Windows.Forms.ColumnHeader chEndCondition;
        private System.Windows.Forms.GroupBox gbDischargeProfile;
        private System.Windows.Forms.Label lbQuickTest;
        private System.Windows.Forms.Button btBatteryNotListed;
    }
}
