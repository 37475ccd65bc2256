/*
 * Dialog for single-usability-load settings: the constructor caps engine and peak power at the
 * device ratings and sets soft limits from the battery, with tooltip texts warning that the power
 * is too high for the battery. Settings converts between the controls and a
 * SingleUsabilityLoadSettings object, and changing engine power resets peak power to 1.6 times it.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

using BelnoRo.Text;

namespace BelnoRo.Measurements.SingleUsabilityLoad
{

    public partial class SettingsForm : Form
    {
        private readonly ToolTipWrapper _tooltip;
        private const int MinimumPower = 250;
        private const double PeakFactor = 1.6;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += " (" + plugin.Name + ")";

            // Add a tooltip
            _tooltip = new ToolTipWrapper(toolTip);

            // Limit numeric up downs based on battery nominal voltage and current limits
            var minSoftLimit = battery.NominalVoltage * battery.MaximumContinuesCurrent;
            var minPeakSoftLimit = battery.NominalVoltage * battery.MaximumPeakCurrent;

            numEnginePower.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousMotorPowerToHighForBattery);
            // The soft limit is battery voltage times continuous current, but never below 250;
            // e.g. 24 × 8 = 192 gives 250.
            numEnginePower.SoftMaximum = (decimal)Math.Max(minSoftLimit, MinimumPower);
            numEnginePower.Maximum = (decimal)ratings.MaximumPower;
            
            numPeakPower.SetSoftLimitFormats(_tooltip, null, Strings.PeakMotorPowerToHighForBattery);
            // The peak soft limit floors at 400, which equals 250 times PeakFactor.
            numPeakPower.SoftMaximum = (decimal)Math.Max(minPeakSoftLimit, 400);
            numPeakPower.Maximum = (decimal)ratings.MaximumPowerPeak;
        }

        public SingleUsabilityLoadSettings Settings
        {
            // Resistance is shown in thousandths of the stored impedance, e.g. 350 gives 0.35.
            // PeakFactor is peak over engine power, e.g. 500 / 250 = 2.0; engine power's minimum
            // of 50 keeps the divisor nonzero.
            get => new SingleUsabilityLoadSettings
            {
                MaximumImpedance = (double)numMaximumAllowedResistance.Value / 1000,
                PeakFactor = (double)(numPeakPower.Value / numEnginePower.Value),
                EnginePower = (double)numEnginePower.Value
            };

            set
            {
                // Engine power is set before peak power because a ValueChanged on engine power
                // resets peak to 1.6 times it, so setting peak last keeps the stored factor.
                numMaximumAllowedResistance.SetValueClipped(value.MaximumImpedance * 1000);
                numEnginePower.SetValueClipped(value.EnginePower);
                numPeakPower.SetValueClipped(value.EnginePower * value.PeakFactor);
            }
        }

        private void numEnginePower_ValueChanged(object sender, EventArgs e)
        {
            // Peak follows engine power at the peak factor, e.g. 250 gives 400, clipped to the
            // control's range.
            numPeakPower.SetValueClipped(numEnginePower.Value * (decimal)PeakFactor);
        }
    }
}
