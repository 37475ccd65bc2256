/*
 * Dialog for editing constant-current discharge settings. The constructor caps the current input
 * from the device ratings and the battery limits. The Settings property copies values between the
 * controls and a ConstantCurrentSettings object. The OK and Cancel buttons close the dialog with
 * the matching DialogResult.
 */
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

namespace BelnoRo.Measurements.ConstantCurrentMeasurement {
  public class SettingsForm : Form {
    private readonly ToolTipWrapper _tooltip;
    private IContainer components;
    private MaskedTextBox mTBDuration;
    private Label label1;
    private Button btnCancel;
    private Button btnOK;
    private NumericUpDownEx nUD_Current;
    private Label label2;
    private GroupBox gbEndParameters;
    private NumericUpDownEx numEndVoltage;
    private Label lbEndVoltage;
    private ToolTip toolTip;

    public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery) {
      InitializeComponent();
      Text += $" ({plugin.Name})";
      _tooltip = new ToolTipWrapper(toolTip);
      // The soft maximum is the lower of the two continuous ratings. For example, a 10 A device
      // and an 8 A battery give 8.
      nUD_Current.SoftMaximum = (decimal)Math.Min(ratings.ContinuesDischargeCurrent, battery.MaximumContinuesCurrent);
      nUD_Current.SetSoftLimitFormats(_tooltip, null, Strings.ContinuousCurrentToHighForBattery);
      // The hard maximum uses the lower of the two peak ratings instead.
      nUD_Current.Maximum = (decimal)Math.Min(ratings.DischargeCurrentPeak, battery.MaximumPeakCurrent);
    }

    public ConstantCurrentSettings Settings {
      get {
        var settings = new ConstantCurrentSettings {
          dSetCurrent = (double)nUD_Current.Value,
          EndVoltage = (double)numEndVoltage.Value
        };
        // If the duration text does not parse, Duration keeps the default from the
        // ConstantCurrentSettings initializer.
        if (TimeSpan.TryParse(mTBDuration.Text, out var ts)) {
          settings.Duration = ts;
        }

        return settings;
      }
      set {
        nUD_Current.SetValueClipped(value.dSetCurrent);
        numEndVoltage.SetValueClipped(value.EndVoltage);
        // TimeSpan.ToString writes the constant format, e.g. 01:30:00, which the getter's TryParse
        // reads back.
        mTBDuration.Text = value.Duration.ToString();
      }
    }
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(SettingsForm));
      mTBDuration = new MaskedTextBox();
      label1 = new Label();
      btnCancel = new Button();
      btnOK = new Button();
      nUD_Current = new NumericUpDownEx();
      label2 = new Label();
      gbEndParameters = new GroupBox();
      numEndVoltage = new NumericUpDownEx();
      lbEndVoltage = new Label();
      toolTip = new ToolTip(components);
      ((ISupportInitialize)nUD_Current).BeginInit();
      gbEndParameters.SuspendLayout();
      ((ISupportInitialize)numEndVoltage).BeginInit();
      SuspendLayout();
      // 
      // mTBDuration
      // 
      resources.ApplyResources(mTBDuration, "mTBDuration");
      mTBDuration.Name = "mTBDuration";
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // btnCancel
      // 
      resources.ApplyResources(btnCancel, "btnCancel");
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Name = "btnCancel";
      btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      resources.ApplyResources(btnOK, "btnOK");
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Name = "btnOK";
      btnOK.UseVisualStyleBackColor = true;
      // 
      // nUD_Current
      // 
      nUD_Current.DecimalPlaces = 2;
      resources.ApplyResources(nUD_Current, "nUD_Current");
      nUD_Current.Name = "nUD_Current";
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // gbEndParameters
      // 
      resources.ApplyResources(gbEndParameters, "gbEndParameters");
      gbEndParameters.Controls.Add(numEndVoltage);
      gbEndParameters.Controls.Add(lbEndVoltage);
      gbEndParameters.Controls.Add(mTBDuration);
      gbEndParameters.Controls.Add(label1);
      gbEndParameters.Name = "gbEndParameters";
      gbEndParameters.TabStop = false;
      // 
      // numEndVoltage
      // 
      numEndVoltage.DecimalPlaces = 1;
      resources.ApplyResources(numEndVoltage, "numEndVoltage");
      numEndVoltage.Name = "numEndVoltage";
      // 
      // lbEndVoltage
      // 
      resources.ApplyResources(lbEndVoltage, "lbEndVoltage");
      lbEndVoltage.Name = "lbEndVoltage";
      // 
      // toolTip
      // 
      toolTip.BackColor = Color.FromArgb(255, 128, 128);
      // 
      // SettingsForm
      // 
      AcceptButton = btnOK;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = btnCancel;
      Controls.Add(gbEndParameters);
      Controls.Add(label2);
      Controls.Add(nUD_Current);
      Controls.Add(btnOK);
      Controls.Add(btnCancel);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "SettingsForm";
      ShowInTaskbar = false;
      ((ISupportInitialize)nUD_Current).EndInit();
      gbEndParameters.ResumeLayout(false);
      gbEndParameters.PerformLayout();
      ((ISupportInitialize)numEndVoltage).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
