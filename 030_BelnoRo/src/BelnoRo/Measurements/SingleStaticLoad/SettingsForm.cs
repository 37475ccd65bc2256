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

namespace BelnoRo.Measurements.SingleStaticLoad
{
    /// <summary>
    /// Dialog for SingleStaticLoadSettings: the constant current, the peak current of the
    /// resistance tests and the highest resistance that passes.
    /// </summary>
    public class SettingsForm : Form
    {
        private readonly ToolTipWrapper _tooltip;

        private IContainer components;
        private Label lbConstantCurrent;
        private NumericUpDownEx nUD_Current;
        private Label lbPeakCurrent;
        private NumericUpDownEx nUD_PeakCurrent;
        private Label lbMaximumAllowedResistance;
        private NumericUpDownEx numMaximumAllowedResistance;
        private Button btnOK;
        private Button btnCancel;
        private ToolTip toolTip;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += " (" + plugin.Name + ")";
            _tooltip = new ToolTipWrapper(toolTip);

            // As in the constant-current step: above the lower continuous rating of device and
            // battery the current is marked, above the lower peak rating it is refused.
            nUD_Current.SoftMaximum = (decimal)Math.Min(ratings.ContinuesDischargeCurrent, battery.MaximumContinuesCurrent);
            nUD_Current.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousCurrentToHighForBattery);
            nUD_Current.Maximum = (decimal)Math.Min(ratings.DischargeCurrentPeak, battery.MaximumPeakCurrent);
            nUD_PeakCurrent.Maximum = nUD_Current.Maximum;
        }

        public SingleStaticLoadSettings Settings
        {
            // The resistance control holds thousandths of the stored value, e.g. 400 gives 0.4.
            get => new SingleStaticLoadSettings
            {
                ConstantCurrent = (double)nUD_Current.Value,
                PeakFactor = (double)(nUD_PeakCurrent.Value / nUD_Current.Value),
                MaximumImpedance = (double)numMaximumAllowedResistance.Value / 1000
            };
            set
            {
                nUD_Current.SetValueClipped(value.ConstantCurrent);
                nUD_PeakCurrent.SetValueClipped(value.ConstantCurrent * value.PeakFactor);
                numMaximumAllowedResistance.SetValueClipped(value.MaximumImpedance * 1000);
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
            this.lbConstantCurrent = new Label();
            this.nUD_Current = new NumericUpDownEx();
            this.lbPeakCurrent = new Label();
            this.nUD_PeakCurrent = new NumericUpDownEx();
            this.lbMaximumAllowedResistance = new Label();
            this.numMaximumAllowedResistance = new NumericUpDownEx();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)(this.nUD_Current)).BeginInit();
            ((ISupportInitialize)(this.nUD_PeakCurrent)).BeginInit();
            ((ISupportInitialize)(this.numMaximumAllowedResistance)).BeginInit();
            this.SuspendLayout();
            // 
            // lbConstantCurrent
            // 
            resources.ApplyResources(this.lbConstantCurrent, "lbConstantCurrent");
            this.lbConstantCurrent.Name = "lbConstantCurrent";
            // 
            // nUD_Current
            // 
            this.nUD_Current.DecimalPlaces = 1;
            this.nUD_Current.Minimum = 1;
            resources.ApplyResources(this.nUD_Current, "nUD_Current");
            this.nUD_Current.Name = "nUD_Current";
            // 
            // lbPeakCurrent
            // 
            resources.ApplyResources(this.lbPeakCurrent, "lbPeakCurrent");
            this.lbPeakCurrent.Name = "lbPeakCurrent";
            // 
            // nUD_PeakCurrent
            // 
            this.nUD_PeakCurrent.DecimalPlaces = 1;
            resources.ApplyResources(this.nUD_PeakCurrent, "nUD_PeakCurrent");
            this.nUD_PeakCurrent.Name = "nUD_PeakCurrent";
            // 
            // lbMaximumAllowedResistance
            // 
            resources.ApplyResources(this.lbMaximumAllowedResistance, "lbMaximumAllowedResistance");
            this.lbMaximumAllowedResistance.Name = "lbMaximumAllowedResistance";
            // 
            // numMaximumAllowedResistance
            // 
            this.numMaximumAllowedResistance.Increment = 50;
            this.numMaximumAllowedResistance.Maximum = 3000;
            this.numMaximumAllowedResistance.Minimum = 1;
            resources.ApplyResources(this.numMaximumAllowedResistance, "numMaximumAllowedResistance");
            this.numMaximumAllowedResistance.Name = "numMaximumAllowedResistance";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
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
            this.Controls.Add(this.lbConstantCurrent);
            this.Controls.Add(this.nUD_Current);
            this.Controls.Add(this.lbPeakCurrent);
            this.Controls.Add(this.nUD_PeakCurrent);
            this.Controls.Add(this.lbMaximumAllowedResistance);
            this.Controls.Add(this.numMaximumAllowedResistance);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.nUD_Current)).EndInit();
            ((ISupportInitialize)(this.nUD_PeakCurrent)).EndInit();
            ((ISupportInitialize)(this.numMaximumAllowedResistance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
