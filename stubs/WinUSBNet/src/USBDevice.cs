// Stand-in for the MadWizard.WinUSBNet library (a .NET wrapper of the Windows WinUSB API), which no
// registry here serves: the device, its enumeration and its descriptor, with the members BelnoRo calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace MadWizard.WinUSBNet
{
    /// <summary>
    /// A device with the WinUSB driver, found by its device interface GUID.
    /// </summary>
    public class USBDeviceInfo
    {
        internal USBDeviceInfo(string devicePath)
        {
            DevicePath = devicePath;
            // Device paths carry the IDs as "vid_XXXX&pid_XXXX" (hex).
            var m = Regex.Match(devicePath, "vid_([0-9a-f]{4})&pid_([0-9a-f]{4})", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                VID = int.Parse(m.Groups[1].Value, NumberStyles.HexNumber);
                PID = int.Parse(m.Groups[2].Value, NumberStyles.HexNumber);
            }
        }

        public string DevicePath { get; }
        public int VID { get; }
        public int PID { get; }
    }

    /// <summary>
    /// The identity of an opened device, read from its device and string descriptors.
    /// </summary>
    public class USBDeviceDescriptor
    {
        internal USBDeviceDescriptor(string pathName, int vid, int pid, string manufacturer, string product, string serialNumber)
        {
            PathName = pathName;
            VID = vid;
            PID = pid;
            Manufacturer = manufacturer;
            Product = product;
            SerialNumber = serialNumber;
        }

        public string PathName { get; }
        public int VID { get; }
        public int PID { get; }
        public string Manufacturer { get; }
        public string Product { get; }
        public string SerialNumber { get; }
    }

    /// <summary>
    /// An opened WinUSB device: control transfers on its default pipe, bulk pipes on its interfaces.
    /// </summary>
    public class USBDevice : IDisposable
    {
        private const ushort EnglishLanguageId = 0x0409;

        private IntPtr _file;
        // The WinUSB handles of the device's interfaces, the first from WinUsb_Initialize.
        private readonly List<IntPtr> _handles = new List<IntPtr>();

        public USBDevice(USBDeviceInfo deviceInfo)
        {
            _file = API.OpenDevice(deviceInfo.DevicePath);
            try
            {
                API.Check(API.WinUsb_Initialize(_file, out var handle));
                _handles.Add(handle);
                // Further interfaces of the device are reached as associated interfaces of the first.
                while (API.WinUsb_GetAssociatedInterface(_handles[0], (byte) (_handles.Count - 1), out handle))
                    _handles.Add(handle);
                API.Check(Marshal.GetLastWin32Error() == API.ERROR_NO_MORE_ITEMS);
                Interfaces = _handles.Select(h => new USBInterface(h)).ToArray();
                var d = GetDescriptor(API.USB_DEVICE_DESCRIPTOR_TYPE, 0, 0);
                Descriptor = new USBDeviceDescriptor(deviceInfo.DevicePath, BitConverter.ToUInt16(d, 8), BitConverter.ToUInt16(d, 10),
                    GetString(d[14]), GetString(d[15]), GetString(d[16]));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public USBInterface[] Interfaces { get; }

        public USBDeviceDescriptor Descriptor { get; }

        /// <summary>
        /// All present devices whose drivers expose the given device interface GUID.
        /// </summary>
        public static USBDeviceInfo[] GetDevices(Guid guid)
        {
            var set = API.SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, API.DIGCF_PRESENT | API.DIGCF_DEVICEINTERFACE);
            API.Check(set != API.INVALID_HANDLE_VALUE);
            try
            {
                var devices = new List<USBDeviceInfo>();
                var data = new API.SP_DEVICE_INTERFACE_DATA { cbSize = Marshal.SizeOf(typeof(API.SP_DEVICE_INTERFACE_DATA)) };
                for (var i = 0; API.SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref guid, i, ref data); i++)
                    devices.Add(new USBDeviceInfo(API.GetDevicePath(set, ref data)));
                // The enumeration ends with ERROR_NO_MORE_ITEMS; any other error is a failure.
                API.Check(Marshal.GetLastWin32Error() == API.ERROR_NO_MORE_ITEMS);
                return devices.ToArray();
            }
            finally
            {
                API.SetupDiDestroyDeviceInfoList(set);
            }
        }

        public void ControlOut(byte requestType, byte request, int value, int index)
        {
            ControlOut(requestType, request, value, index, new byte[0]);
        }

        public void ControlOut(byte requestType, byte request, int value, int index, byte[] buffer)
        {
            ControlTransfer(requestType, request, value, index, buffer);
        }

        /// <summary>
        /// Reads up to <paramref name="length"/> bytes; the array holds what the device sent.
        /// </summary>
        public byte[] ControlIn(byte requestType, byte request, int value, int index, int length)
        {
            var buffer = new byte[length];
            Array.Resize(ref buffer, ControlTransfer(requestType, request, value, index, buffer));
            return buffer;
        }

        private int ControlTransfer(byte requestType, byte request, int value, int index, byte[] buffer)
        {
            var setup = new API.WINUSB_SETUP_PACKET
            {
                RequestType = requestType, Request = request, Value = (ushort) value, Index = (ushort) index, Length = (ushort) buffer.Length
            };
            API.Check(API.WinUsb_ControlTransfer(_handles[0], setup, buffer, buffer.Length, out var transferred, IntPtr.Zero));
            return transferred;
        }

        private byte[] GetDescriptor(byte type, byte index, ushort languageId)
        {
            var buffer = new byte[256];
            API.Check(API.WinUsb_GetDescriptor(_handles[0], type, index, languageId, buffer, buffer.Length, out var length));
            Array.Resize(ref buffer, length);
            return buffer;
        }

        /// <summary>
        /// A string descriptor: its length byte, its type byte, then UTF-16 text. Index 0 means none.
        /// </summary>
        private string GetString(byte index)
        {
            if (index == 0)
                return null;
            var d = GetDescriptor(API.USB_STRING_DESCRIPTOR_TYPE, index, EnglishLanguageId);
            return Encoding.Unicode.GetString(d, 2, Math.Min(d[0], d.Length) - 2);
        }

        public void Dispose()
        {
            foreach (var handle in _handles)
                API.WinUsb_Free(handle);
            _handles.Clear();
            if (_file != IntPtr.Zero)
                API.CloseHandle(_file);
            _file = IntPtr.Zero;
        }
    }
}
