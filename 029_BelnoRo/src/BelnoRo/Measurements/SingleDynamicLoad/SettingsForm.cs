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

namespace BelnoRo.Measurements.SingleDynamicLoad
{
    /// <summary>
    /// Dialog for SingleDynamicLoadSettings: motor power, peak power (the peak factor is peak over
    /// motor power) and the highest impedance that passes. Values go in and out only through the
    /// Settings property.
    /// </summary>
    public class SettingsForm : Form
    {
        private readonly ToolTipWrapper _tooltip;

        private IContainer components;
        private Button btnCancel;
        private Button btnOK;
        private Label lbEnginePower;
        private NumericUpDownEx numEnginePower;
        private Label lbPeakPower;
        private NumericUpDownEx numPeakPower;
        private Label lbMaximumImpedance;
        private NumericUpDownEx numMaximumImpedance;
        private ToolTip toolTip;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += " (" + plugin.Name + ")";
            _tooltip = new ToolTipWrapper(toolTip);

            // The battery's continuous and peak power only warn; the device's ratings are the hard
            // maximums.
            numEnginePower.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousMotorPowerToHighForBattery);
            numEnginePower.SoftMaximum = (decimal)Math.Min(battery.NominalVoltage * battery.MaximumContinuesCurrent, ratings.MaximumPower);
            numEnginePower.Maximum = (decimal)ratings.MaximumPower;
            numPeakPower.SetSoftLimitFormats(_tooltip, null, Strings.PeakMotorPowerToHighForBattery);
            numPeakPower.SoftMaximum = (decimal)Math.Min(battery.NominalVoltage * battery.MaximumPeakCurrent, ratings.MaximumPowerPeak);
            numPeakPower.Maximum = (decimal)ratings.MaximumPowerPeak;
        }

        public SingleDynamicLoadSettings Settings
        {
            // The minimum of 1 W keeps the motor power a valid divisor.
            get => new SingleDynamicLoadSettings
            {
                EnginePower = (double)numEnginePower.Value,
                PeakFactor = (double)(numPeakPower.Value / numEnginePower.Value),
                MaximumImpedance = (double)numMaximumImpedance.Value
            };
            set
            {
                numEnginePower.SetValueClipped(value.EnginePower);
                numPeakPower.SetValueClipped(value.EnginePower * value.PeakFactor);
                numMaximumImpedance.SetValueClipped(value.MaximumImpedance);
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
            this.lbEnginePower = new Label();
            this.numEnginePower = new NumericUpDownEx();
            this.lbPeakPower = new Label();
            this.numPeakPower = new NumericUpDownEx();
            this.lbMaximumImpedance = new Label();
            this.numMaximumImpedance = new NumericUpDownEx();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)(this.numEnginePower)).BeginInit();
            ((ISupportInitialize)(this.numPeakPower)).BeginInit();
            ((ISupportInitialize)(this.numMaximumImpedance)).BeginInit();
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
            // lbEnginePower
            // 
            resources.ApplyResources(this.lbEnginePower, "lbEnginePower");
            this.lbEnginePower.Name = "lbEnginePower";
            // 
            // numEnginePower
            // 
            this.numEnginePower.DecimalPlaces = 1;
            this.numEnginePower.Minimum = 1;
            resources.ApplyResources(this.numEnginePower, "numEnginePower");
            this.numEnginePower.Name = "numEnginePower";
            // 
            // lbPeakPower
            // 
            resources.ApplyResources(this.lbPeakPower, "lbPeakPower");
            this.lbPeakPower.Name = "lbPeakPower";
            // 
            // numPeakPower
            // 
            this.numPeakPower.DecimalPlaces = 1;
            this.numPeakPower.Minimum = 1;
            resources.ApplyResources(this.numPeakPower, "numPeakPower");
            this.numPeakPower.Name = "numPeakPower";
            // 
            // lbMaximumImpedance
            // 
            resources.ApplyResources(this.lbMaximumImpedance, "lbMaximumImpedance");
            this.lbMaximumImpedance.Name = "lbMaximumImpedance";
            // 
            // numMaximumImpedance
            // 
            this.numMaximumImpedance.DecimalPlaces = 3;
            this.numMaximumImpedance.Increment = 0.01m;
            resources.ApplyResources(this.numMaximumImpedance, "numMaximumImpedance");
            this.numMaximumImpedance.Name = "numMaximumImpedance";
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
            this.Controls.Add(this.lbEnginePower);
            this.Controls.Add(this.numEnginePower);
            this.Controls.Add(this.lbPeakPower);
            this.Controls.Add(this.numPeakPower);
            this.Controls.Add(this.lbMaximumImpedance);
            this.Controls.Add(this.numMaximumImpedance);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.numEnginePower)).EndInit();
            ((ISupportInitialize)(this.numPeakPower)).EndInit();
            ((ISupportInitialize)(this.numMaximumImpedance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
