using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NumericUpDownEx = BelnoRo.Core.GUI.NumericUpDownEx;

namespace BelnoRo.Measurements.ImpedanceMeasurement {
  /// <summary>
  /// The settings of an impedance step; its texts are the Resource strings of this assembly.
  /// </summary>
  public class SettingsForm : Form {
    private readonly ToolTipWrapper _tooltip;
    private IContainer components;
    private TextBox textBox1;
    private Label label1;
    private NumericUpDownEx nUD_Current;
    private Label label2;
    private Label label3;
    private NumericUpDownEx nUD_Duration;
    private Label label4;
    private Label lbMaximumAllowedResistance;
    private NumericUpDownEx nUD_MaximumImpedance;
    private Label label5;
    private Button btnOK;
    private Button btnCancel;
    private ToolTip toolTip;

    public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery) {
      InitializeComponent();
      Text += $" ({plugin.Name})";
      _tooltip = new ToolTipWrapper(toolTip);
      // As in the constant-current step: above the lower continuous rating of device and battery
      // the value is marked, above the lower peak rating it is refused.
      nUD_Current.SoftMaximum = (decimal)Math.Min(ratings.ContinuesDischargeCurrent, battery.MaximumContinuesCurrent);
      nUD_Current.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousCurrentToHighForBattery);
      nUD_Current.Maximum = (decimal)Math.Min(ratings.DischargeCurrentPeak, battery.MaximumPeakCurrent);
    }

    public ImpedanceSettings Settings {
      get => new ImpedanceSettings {
        dSetValue = (double)nUD_Current.Value,
        Duration = (long)nUD_Duration.Value,
        MaximumImpedance = (double)nUD_MaximumImpedance.Value
      };
      set {
        nUD_Current.SetValueClipped(value.dSetValue);
        nUD_Duration.SetValueClipped((double)value.Duration);
        nUD_MaximumImpedance.SetValueClipped(value.MaximumImpedance);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      components = new Container();
      textBox1 = new TextBox { Location = new Point(12, 12), Size = new Size(260, 48), Multiline = true, ReadOnly = true, TabStop = false, Text = Resource.textBox1_Text };
      label1 = new Label { Location = new Point(12, 71), Size = new Size(150, 13), Text = Resource.label1_Text };
      nUD_Current = new NumericUpDownEx { Location = new Point(165, 69), Size = new Size(70, 20), DecimalPlaces = 2 };
      label2 = new Label { Location = new Point(238, 71), Size = new Size(34, 13), Text = Resource.label2_Text };
      label3 = new Label { Location = new Point(12, 97), Size = new Size(150, 13), Text = Resource.label3_Text };
      nUD_Duration = new NumericUpDownEx { Location = new Point(165, 95), Size = new Size(70, 20), Maximum = 3600 };
      label4 = new Label { Location = new Point(238, 97), Size = new Size(34, 13), Text = Resource.label4_Text };
      lbMaximumAllowedResistance = new Label { Location = new Point(12, 123), Size = new Size(150, 13), Text = Resource.lbMaximumAllowedResistance_Text };
      nUD_MaximumImpedance = new NumericUpDownEx { Location = new Point(165, 121), Size = new Size(70, 20), DecimalPlaces = 3, Increment = 0.01m };
      label5 = new Label { Location = new Point(238, 123), Size = new Size(34, 13), Text = Resource.label5_Text };
      btnOK = new Button { Location = new Point(116, 155), Size = new Size(75, 23), Text = Resource.btnOK_Text, DialogResult = DialogResult.OK, UseVisualStyleBackColor = true };
      btnCancel = new Button { Location = new Point(197, 155), Size = new Size(75, 23), Text = Resource.btnCancel_Text, DialogResult = DialogResult.Cancel, UseVisualStyleBackColor = true };
      toolTip = new ToolTip(components) { BackColor = Color.FromArgb(255, 128, 128) };
      SuspendLayout();
      AcceptButton = btnOK;
      CancelButton = btnCancel;
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(284, 190);
      Controls.AddRange(new Control[] { textBox1, label1, nUD_Current, label2, label3, nUD_Duration, label4, lbMaximumAllowedResistance, nUD_MaximumImpedance, label5, btnOK, btnCancel });
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "SettingsForm";
      ShowInTaskbar = false;
      Text = "Settings";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
