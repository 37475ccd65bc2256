using BelnoRo.Core.Logging;
using BelnoRo.Core.Windows;
using DalteVo.Firmware.LibUSB;
using System.Diagnostics;

namespace BelnoRo.Devices.BA1000 {
	/// <summary>
	/// Controls the boot-loader of the firmware. Allows the firmware to be updated in the device.
	/// The BA1000 version uses WinUSB.
	/// </summary>
	public class JalmetecWinUsbBootloader : WinUSBBootloader {

		/// <summary>
		/// Read once per process in the static constructor, so a change of network after startup
		/// has no effect until the application restarts.
		/// </summary>
		private static readonly bool LogDebugLines;

		/// <summary>
		/// Initialize the object and decide <see cref="LogDebugLines"/> computed behavior.
		/// </summary>
		static JalmetecWinUsbBootloader() {
			LogDebugLines = NetworkDetector.RunningAtHome;
		}

		public JalmetecWinUsbBootloader(string firmwareDirectory, string fileExtension, ZalbenoBootloader communication, string settingsFileName = "settings.xml") : base(firmwareDirectory, fileExtension, communication, settingsFileName) { }

		/// <inheritdoc />
		public override void LogDebug(string line) {
			// Without the home-network flag every line is dropped, so the update process produces
			// no log or trace output at all.
			if (!LogDebugLines) {
				return;
			}
			line = $"boot-loader: {line}";
			// Logged as a warning so the lines reach the log even at its default level.
			Logger.Warning(Source.BootloaderCommunication, line);
			Trace.WriteLine(line);
		}
	}
}
