using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.DelayMeasurement
{
	/// <summary>
	/// Settings dialog of the delay step: its duration only, since a delay draws no current.
	/// </summary>
	public class SettingsForm : Form
	{
		private MaskedTextBox mTBDuration;
		private Label label1;
		private Button btnCancel;
		private Button btnOK;

		public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
		{
			InitializeComponent();
			Text += $" ({plugin.Name})";
		}

		public DelaySettings Settings
		{
			get
			{
				var settings = new DelaySettings();
				// If the duration text does not parse, Duration keeps the settings object's initial value.
				if (TimeSpan.TryParse(mTBDuration.Text, out var ts))
					settings.Duration = ts;
				return settings;
			}
			set
			{
				mTBDuration.Text = value.Duration.ToString();
			}
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(SettingsForm));
			mTBDuration = new MaskedTextBox();
			label1 = new Label();
			btnCancel = new Button();
			btnOK = new Button();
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
			// SettingsForm
			// 
			AcceptButton = btnOK;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			Controls.Add(mTBDuration);
			Controls.Add(label1);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "SettingsForm";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
