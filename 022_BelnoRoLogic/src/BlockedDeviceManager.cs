using System;
using System.IO;
using System.Linq;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic
{
    /// <summary>
    /// The list of blocked analyzers: a device whose serial is listed is refused when it connects
    /// (MeasurementSlotManager). The list is the file BlockedDevices.txt in the settings folder, one
    /// device a line: the serial, a semicolon, then the reason shown to the operator.
    /// </summary>
    public static class BlockedDeviceManager
    {
        public static string BlockedDevicesFile => Path.Combine(Settings.ApplicationSettingsPath, "BlockedDevices.txt");

        /// <summary>
        /// Gives the reason a device is blocked, or an empty string for a device that may be used.
        /// </summary>
        public static string IsDeviceValid(string serial)
        {
            if (string.IsNullOrWhiteSpace(serial) || !File.Exists(BlockedDevicesFile))
                return "";

            var entry = File.ReadAllLines(BlockedDevicesFile)
                .Select(line => line.Split(new[] { ';' }, 2))
                .FirstOrDefault(parts => string.Equals(parts[0].Trim(), serial.Trim(), StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                return "";

            return entry.Length > 1 && !string.IsNullOrWhiteSpace(entry[1]) ? entry[1].Trim() : "Blocked device";
        }
    }
}
