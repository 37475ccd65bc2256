namespace BelnoRo.Core.USB
{
	/// <summary>
	/// Receives data from one HID device, identified by its DevicePath.
	/// </summary>
	public interface IHidDeviceHandler
	{
        /// <summary>
        /// Handler called by USBMessageParser if data is received from HID USB
        /// </summary>
        /// <param name="e">Data sent by USB</param>
		void OnUsbDataReceived(DataRecievedEventArgs e);

        /// <summary>
        /// The device path of the USB HID device
        /// </summary>
        string DevicePath { get; }
    }
}
