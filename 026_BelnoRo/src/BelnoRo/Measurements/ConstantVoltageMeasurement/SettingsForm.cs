/*
 * Dialog for editing a constant-voltage measurement: target voltage, maximum power, and the end
 * conditions of end voltage, termination current and maximum duration. The constructor builds the
 * controls first. It then narrows the current and power inputs using the device ratings and the
 * battery's limits, and attaches warning texts that are shown through a tooltip wrapper. Callers
 * load values through the Settings setter and read them back through its getter. OK and Cancel are
 * the dialog's accept and cancel buttons.
 */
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

namespace BelnoRo.Measurements.ConstantVoltageMeasurement
{
    public class SettingsForm : Form
    {
        /// <summary>
        /// Floor for the power soft maximum, so a weak battery never pushes the warning threshold
        /// below this many watts.
        /// </summary>
        private const int MinimumPower = 250;
        private readonly ToolTipWrapper _tooltip;

        private IContainer components;
        private Button btnCancel;
        private Button btnOK;
        private NumericUpDownEx nUD_Power;
        private Label label2;
        private Label label3;
        private NumericUpDownEx nUD_Voltage;
        private GroupBox gbEndParameters;
        private NumericUpDownEx numEndVoltage;
        private Label lbEndVoltage;
        private MaskedTextBox mtbMaxDuration;
        private Label lbMaxDuration;
        private NumericUpDownEx numTerminationCurrent;
        private Label lbTerminationCurrent;
        private ToolTip toolTip;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += " (" + plugin.Name + ")";

            _tooltip = new ToolTipWrapper(toolTip);

            // Both current limits take the lower of the device and battery values. The continuous
            // limit becomes the soft maximum, paired with the warning text. The peak limit becomes
            // the hard maximum.
            double continuousCurrentLimit = Math.Min(ratings.ContinuesDischargeCurrent, battery.MaximumContinuesCurrent);
            double peakCurrentLimit = Math.Min(ratings.DischargeCurrentPeak, battery.MaximumPeakCurrent);
            numTerminationCurrent.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousCurrentToHighForBattery);
            numTerminationCurrent.SoftMaximum = (decimal)continuousCurrentLimit;
            numTerminationCurrent.Maximum = (decimal)peakCurrentLimit;

            // Example: a 12 V battery rated for 15 A gives 180 W. With a device maximum of 1000 W,
            // the minimum is 180 W, which is then raised to 250 W.
            double maxPower = Math.Min(battery.NominalVoltage * battery.MaximumContinuesCurrent, ratings.MaximumPower);
            maxPower = Math.Max(maxPower, MinimumPower);
            nUD_Power.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousMotorPowerToHighForBattery);
            // These lines run after InitializeComponent, so they replace the designer's soft
            // maximum of 2000.
            nUD_Power.SoftMaximum = (decimal)maxPower;
        }

        public ConstantVoltageSettings Settings
        {
            get
            {
                var settings = new ConstantVoltageSettings
                                   {
                                       ConstantVoltage = (double) nUD_Voltage.Value,
                                       MaxPower = (double) nUD_Power.Value,
                                       EndVoltage = (double) numEndVoltage.Value,
                                       TerminationCurrent = (double) numTerminationCurrent.Value
                                   };
                TimeSpan maxTestDuration;
                // If the masked text does not parse as a TimeSpan, Duration keeps the default of
                // the new settings object.
                if (TimeSpan.TryParse(mtbMaxDuration.Text, out maxTestDuration))
                {
                    settings.Duration = maxTestDuration;
                }
                return settings;
            }
            set
            {
                nUD_Voltage.SetValueClipped(value.ConstantVoltage);
                nUD_Power.SetValueClipped(value.MaxPower);
                numEndVoltage.SetValueClipped(value.EndVoltage);
                numTerminationCurrent.SetValueClipped(value.TerminationCurrent);
                // Writes TimeSpan's default format, which TimeSpan.TryParse in the getter reads
                // back.
                mtbMaxDuration.Text = value.Duration.ToString();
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

        /// <summary>
        /// Layout, captions and positions come from the form's resources. The power control starts
        /// with a hard range of 5 to 2000.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.nUD_Power = new NumericUpDownEx();
            this.label2 = new Label();
            this.label3 = new Label();
            this.nUD_Voltage = new NumericUpDownEx();
            this.gbEndParameters = new GroupBox();
            this.numTerminationCurrent = new NumericUpDownEx();
            this.lbTerminationCurrent = new Label();
            this.numEndVoltage = new NumericUpDownEx();
            this.lbEndVoltage = new Label();
            this.mtbMaxDuration = new MaskedTextBox();
            this.lbMaxDuration = new Label();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)(this.nUD_Power)).BeginInit();
            ((ISupportInitialize)(this.nUD_Voltage)).BeginInit();
            this.gbEndParameters.SuspendLayout();
            ((ISupportInitialize)(this.numTerminationCurrent)).BeginInit();
            ((ISupportInitialize)(this.numEndVoltage)).BeginInit();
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
            // nUD_Power
            // 
            resources.ApplyResources(this.nUD_Power, "nUD_Power");
            this.nUD_Power.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
            this.nUD_Power.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nUD_Power.Name = "nUD_Power";
            this.nUD_Power.SoftMaximum = new decimal(new int[] { 2000, 0, 0, 0 });
            this.nUD_Power.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // nUD_Voltage
            // 
            this.nUD_Voltage.DecimalPlaces = 1;
            resources.ApplyResources(this.nUD_Voltage, "nUD_Voltage");
            this.nUD_Voltage.Name = "nUD_Voltage";
            this.nUD_Voltage.Value = new decimal(new int[] { 15, 0, 0, 0 });
            // 
            // gbEndParameters
            // 
            resources.ApplyResources(this.gbEndParameters, "gbEndParameters");
            this.gbEndParameters.Controls.Add(this.numTerminationCurrent);
            this.gbEndParameters.Controls.Add(this.lbTerminationCurrent);
            this.gbEndParameters.Controls.Add(this.numEndVoltage);
            this.gbEndParameters.Controls.Add(this.lbEndVoltage);
            this.gbEndParameters.Controls.Add(this.mtbMaxDuration);
            this.gbEndParameters.Controls.Add(this.lbMaxDuration);
            this.gbEndParameters.Name = "gbEndParameters";
            this.gbEndParameters.TabStop = false;
            // 
            // numTerminationCurrent
            // 
            this.numTerminationCurrent.DecimalPlaces = 1;
            resources.ApplyResources(this.numTerminationCurrent, "numTerminationCurrent");
            this.numTerminationCurrent.Name = "numTerminationCurrent";
            // 
            // lbTerminationCurrent
            // 
            resources.ApplyResources(this.lbTerminationCurrent, "lbTerminationCurrent");
            this.lbTerminationCurrent.Name = "lbTerminationCurrent";
            // 
            // numEndVoltage
            // 
            this.numEndVoltage.DecimalPlaces = 1;
            resources.ApplyResources(this.numEndVoltage, "numEndVoltage");
            this.numEndVoltage.Name = "numEndVoltage";
            // 
            // lbEndVoltage
            // 
            resources.ApplyResources(this.lbEndVoltage, "lbEndVoltage");
            this.lbEndVoltage.Name = "lbEndVoltage";
            // 
            // mtbMaxDuration
            // 
            resources.ApplyResources(this.mtbMaxDuration, "mtbMaxDuration");
            this.mtbMaxDuration.Name = "mtbMaxDuration";
            // 
            // lbMaxDuration
            // 
            resources.ApplyResources(this.lbMaxDuration, "lbMaxDuration");
            this.lbMaxDuration.Name = "lbMaxDuration";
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
            this.Controls.Add(this.gbEndParameters);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.nUD_Voltage);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nUD_Power);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.nUD_Power)).EndInit();
            ((ISupportInitialize)(this.nUD_Voltage)).EndInit();
            this.gbEndParameters.ResumeLayout(false);
            this.gbEndParameters.PerformLayout();
            ((ISupportInitialize)(this.numTerminationCurrent)).EndInit();
            ((ISupportInitialize)(this.numEndVoltage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
