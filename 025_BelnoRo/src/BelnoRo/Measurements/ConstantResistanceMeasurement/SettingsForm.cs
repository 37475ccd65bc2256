using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.ConstantResistanceMeasurement
{
	/// <summary>
	/// Dialog for ConstantResistanceSettings. Values go in and out only through the Settings property.
	/// </summary>
	public class SettingsForm : Form
	{
		private IContainer components;
		private MaskedTextBox mTBDuration;
		private Label label1;
		private Button btnCancel;
		private Button btnOK;
		private NumericUpDownEx nUD_Resistance;
		private Label label2;
		private GroupBox gbEndParameters;
		private NumericUpDownEx numEndVoltage;
		private Label lbEndVoltage;

		public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
		{
			InitializeComponent();
			Text += " (" + plugin.Name + ")";

			// At the nominal voltage the current is V / R, so the lowest resistance keeps it within
			// the lower of the device's and the battery's ratings: 48 V and 25 A peak give 1.92 Ω.
			// The continuous rating gives the soft minimum, which only marks the value.
			double continuousCurrent = Math.Min(ratings.ContinuesDischargeCurrent, battery.MaximumContinuesCurrent);
			double peakCurrent = Math.Min(ratings.DischargeCurrentPeak, battery.MaximumPeakCurrent);
			if (continuousCurrent > 0)
			{
				nUD_Resistance.SoftMinimum = (decimal)Math.Min(battery.NominalVoltage / continuousCurrent, (double)nUD_Resistance.Maximum);
			}
			if (peakCurrent > 0)
			{
				nUD_Resistance.Minimum = (decimal)Math.Min(battery.NominalVoltage / peakCurrent, (double)nUD_Resistance.Maximum);
			}
		}

		public ConstantResistanceSettings Settings
		{
			get
			{
				var settings = new ConstantResistanceSettings
				{
					dSetValue = (double)nUD_Resistance.Value,
					EndVoltage = (double)numEndVoltage.Value
				};
				// If the duration text does not parse, Duration keeps the settings object's initial value.
				TimeSpan duration;
				if (TimeSpan.TryParse(mTBDuration.Text, out duration))
				{
					settings.Duration = duration;
				}
				return (settings);
			}
			set
			{
				nUD_Resistance.SetValueClipped(value.dSetValue);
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
			components = new Container();
			var resources = new ComponentResourceManager(typeof(SettingsForm));
			mTBDuration = new MaskedTextBox();
			label1 = new Label();
			btnCancel = new Button();
			btnOK = new Button();
			nUD_Resistance = new NumericUpDownEx();
			label2 = new Label();
			gbEndParameters = new GroupBox();
			numEndVoltage = new NumericUpDownEx();
			lbEndVoltage = new Label();
			((ISupportInitialize)nUD_Resistance).BeginInit();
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
			// nUD_Resistance
			// 
			nUD_Resistance.DecimalPlaces = 2;
			nUD_Resistance.Increment = 0.1M;
			nUD_Resistance.Maximum = 1000;
			nUD_Resistance.Minimum = 0.01M;
			resources.ApplyResources(nUD_Resistance, "nUD_Resistance");
			nUD_Resistance.Name = "nUD_Resistance";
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
			// SettingsForm
			// 
			AcceptButton = btnOK;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			Controls.Add(gbEndParameters);
			Controls.Add(label2);
			Controls.Add(nUD_Resistance);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "SettingsForm";
			ShowInTaskbar = false;
			((ISupportInitialize)nUD_Resistance).EndInit();
			gbEndParameters.ResumeLayout(false);
			gbEndParameters.PerformLayout();
			((ISupportInitialize)numEndVoltage).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
