using System;
using System.Linq;
using MadWizard.WinUSBNet;

namespace DalteVo.Firmware.LibUSB
{
    /// <summary>
    /// USB bootloader device, identified by its device interface GUID.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class ZalbenoBootloader : WinUSBDevice
    {
        public static readonly Guid Guid = new Guid("D473BF62-3447-42E7-A207-C64837126759");
        
        public const int DefaultBulkTimeout = 1000;

        // ReSharper disable once RedundantOverload.Local
        public ZalbenoBootloader(string devicePath) :
            base(USBDevice.GetDevices(Guid).FirstOrDefault(dev => dev.DevicePath == devicePath))
        {
            // Sets a 1000 ms read timeout on the first interface's in pipe so a bulk read that
            // gets no reply fails instead of blocking.
            CheckBulkTimeout(DefaultBulkTimeout);
        }
    private ZalbenoBootloader(USBDeviceInfo devInfo) :
            base(devInfo)
        {
            CheckBulkTimeout(DefaultBulkTimeout);
        }
        /// <summary>
        /// Get a list of all connected bootloaders.
        /// </summary>
        public static ZalbenoBootloader[] GetBootloaders()
        {
            return GetBootloaders(-1, -1);
        }

        /// <summary>
        /// Get a list of all connected bootloaders with the given vid.
        /// </summary>
        public static ZalbenoBootloader[] GetBootloaders(int vid)
        {
            return GetBootloaders(vid, -1);
        }

        /// <summary>
        /// Get a list of all connected bootloaders with the given target vid and pid
        /// </summary>
        /// <param name="vid">The target vid (e.g. 0x1FC9)</param>
        /// <param name="pid">The target pid (e.g. 0x0014)</param>
        public static ZalbenoBootloader[] GetBootloaders(int vid, int pid)
        {
            // A vid or pid below zero acts as a wildcard, so GetBootloaders(-1, -1) returns every
            // device exposing the interface GUID.
            return USBDevice.GetDevices(Guid)
                .Where(s => (vid < 0 || s.VID == vid) && (pid < 0 || s.PID == pid))
                .Select(s =>
                {
                    try
                    {
                         // Devices that fail to open are dropped instead of failing the whole
                         // enumeration.
                         return new ZalbenoBootloader(s);
                       
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                })
                .Where(d => d != null)
                .ToArray();
        }
        
    }
}
