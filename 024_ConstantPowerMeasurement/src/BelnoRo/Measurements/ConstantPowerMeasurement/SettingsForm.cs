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

namespace BelnoRo.Measurements.ConstantPowerMeasurement
{
    /// <summary>
    /// Dialog for ConstantPowerSettings. Values go in and out only through the Settings property.
    /// </summary>
    public class SettingsForm : Form
    {
        private readonly ToolTipWrapper _tooltip;

        private IContainer components;
        private Button btnCancel;
        private Button btnOK;
        private NumericUpDownEx nUD_Power;
        private Label label2;
        private GroupBox gbEndParameters;
        private NumericUpDownEx numEndVoltage;
        private Label lbEndVoltage;
        private MaskedTextBox mTBDuration;
        private Label label1;
        private ToolTip toolTip;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += " (" + plugin.Name + ")";
            _tooltip = new ToolTipWrapper(toolTip);

            // The battery's continuous power, capped by the device's, only warns; the device's
            // peak power is the hard maximum.
            nUD_Power.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousMotorPowerToHighForBattery);
            nUD_Power.SoftMaximum = (decimal)Math.Min(battery.NominalVoltage * battery.MaximumContinuesCurrent, ratings.MaximumPower);
            nUD_Power.Maximum = (decimal)ratings.MaximumPowerPeak;
        }

        public ConstantPowerSettings Settings
        {
            get
            {
                var settings = new ConstantPowerSettings
                                   {
                                       dSetValue = (double)nUD_Power.Value,
                                       EndVoltage = (double)numEndVoltage.Value
                                   };
                // If the duration text does not parse, Duration keeps the new settings' default.
                if (TimeSpan.TryParse(mTBDuration.Text, out var duration))
                {
                    settings.Duration = duration;
                }
                return settings;
            }
            set
            {
                nUD_Power.SetValueClipped(value.dSetValue);
                numEndVoltage.SetValueClipped(value.EndVoltage);
                mTBDuration.Text = value.Duration.ToString();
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
            this.nUD_Power = new NumericUpDownEx();
            this.label2 = new Label();
            this.gbEndParameters = new GroupBox();
            this.numEndVoltage = new NumericUpDownEx();
            this.lbEndVoltage = new Label();
            this.mTBDuration = new MaskedTextBox();
            this.label1 = new Label();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)(this.nUD_Power)).BeginInit();
            this.gbEndParameters.SuspendLayout();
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
            this.nUD_Power.Name = "nUD_Power";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // gbEndParameters
            // 
            resources.ApplyResources(this.gbEndParameters, "gbEndParameters");
            this.gbEndParameters.Controls.Add(this.numEndVoltage);
            this.gbEndParameters.Controls.Add(this.lbEndVoltage);
            this.gbEndParameters.Controls.Add(this.mTBDuration);
            this.gbEndParameters.Controls.Add(this.label1);
            this.gbEndParameters.Name = "gbEndParameters";
            this.gbEndParameters.TabStop = false;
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
            // mTBDuration
            // 
            resources.ApplyResources(this.mTBDuration, "mTBDuration");
            this.mTBDuration.Name = "mTBDuration";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nUD_Power);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.nUD_Power)).EndInit();
            this.gbEndParameters.ResumeLayout(false);
            this.gbEndParameters.PerformLayout();
            ((ISupportInitialize)(this.numEndVoltage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
