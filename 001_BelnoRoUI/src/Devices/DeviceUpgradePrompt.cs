/*
 * Asks the user whether to update a device's firmware, showing its product name, name, serial, and
 * current and new versions. The answer reaches the caller through the constructor's callback,
 * after which the form stops listening for device renames and closes.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.UI.Devices
{
	internal partial class DeviceUpgradePrompt : Form
	{
		/// <summary>
		/// ORed into the window class style in CreateParams to drop the close button.
		/// </summary>
		private const int CP_NOCLOSE_BUTTON = 0x200;
		private readonly IDevice _device;

		public DeviceUpgradePrompt(IDevice device, Version newVersion, Action<Boolean> callback)
		{
			this.BeginIgnoreDPI();
			InitializeComponent();

			// Runs before subscribing, so the location label is filled directly once.
			SetDeviceLabels(device, newVersion);
			Callback = callback;
			_device = device;
			_device.NameChanged += device_NameChanged;
		}

		private void SetDeviceLabels(IDevice device, Version newVersion)
		{
			// The resource caption acts as a format template that receives the product name.
			Text = Core.Utils.Format(Text, device.DeviceInfo.DriverInfo.ProductName);
			device_NameChanged(device);
			rtlbSerial.Text = device.DeviceInfo.SerialString;
			rtlbCurrentVersion.Text = device.DeviceVersion.FirmwareString;
			rtlbNewVersion.Text = Core.Utils.Format("v{0}", newVersion.ToString());
		}

		private void device_NameChanged(IDevice device)
		{
			// NameChanged may be raised off the UI thread, so the update is re-posted to it.
			if (InvokeRequired)
			{
				BeginInvoke(new Action<IDevice>(device_NameChanged), device);
				return;
			}

			rtlbLocation.Text = device.Name;
		}

		private event Action<Boolean> Callback;

		private void btLater_Click(object sender, EventArgs e)
		{
			SendResultAndClose(false);
		}

		private void btUpdate_Click(object sender, EventArgs e)
		{
			SendResultAndClose(true);
		}

		private void SendResultAndClose(Boolean update)
		{
			// Copied to a local so the null check and the call see the same delegate.
			var callback = Callback;
			if (callback != null)
				callback(update);

			_device.NameChanged -= device_NameChanged;
			Close();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;
				return cp;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
