using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;

namespace BelnoRo.Measurements.SingleWarrantyEvaluation
{
    /// <summary>
    /// Dialog for SingleWarrantyEvaluationSettings. Values go in and out only through the Settings
    /// property.
    /// </summary>
    public class SettingsForm : Form
    {
        private readonly ToolTipWrapper _tooltip;

        private IContainer components;
        private Button btnCancel;
        private Button btnOK;
        private NumericUpDownEx nUD_Current;
        private Label label2;
        private ToolTip toolTip;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += " (" + plugin.Name + ")";
            _tooltip = new ToolTipWrapper(toolTip);

            // The lower of the device's and the battery's continuous currents only warns; the lower
            // of their peak currents is the hard maximum.
            nUD_Current.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousCurrentToHighForBattery);
            nUD_Current.SoftMaximum = (decimal)Math.Min(ratings.ContinuesDischargeCurrent, battery.MaximumContinuesCurrent);
            nUD_Current.Maximum = (decimal)Math.Min(ratings.DischargeCurrentPeak, battery.MaximumPeakCurrent);
        }

        public SingleWarrantyEvaluationSettings Settings
        {
            get
            {
                return new SingleWarrantyEvaluationSettings { ConstantCurrent = (double)nUD_Current.Value };
            }
            set
            {
                nUD_Current.SetValueClipped(value.ConstantCurrent);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.nUD_Current = new NumericUpDownEx();
            this.label2 = new Label();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)(this.nUD_Current)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // nUD_Current
            // 
            this.nUD_Current.DecimalPlaces = 2;
            resources.ApplyResources(this.nUD_Current, "nUD_Current");
            this.nUD_Current.Name = "nUD_Current";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // toolTip
            // 
            this.toolTip.BackColor = Color.FromArgb(255, 128, 128);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nUD_Current);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.nUD_Current)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
