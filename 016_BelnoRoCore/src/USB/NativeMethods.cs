using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using DalteVo.Firmware.LibUSB;

namespace BelnoRo.Core.USB
{
    /// <summary>
    /// The Windows calls that find and open the testers: setupapi enumeration, kernel32 files, hid
    /// reports and strings, the STDFU strings of a DFU device and user32 device notifications.
    /// An instance keeps the notifications it registered, so they can be unregistered by window.
    /// </summary>
    internal class NativeMethods
    {
        internal const uint GENERIC_READ = 0x80000000;
        internal const uint GENERIC_WRITE = 0x40000000;
        internal const uint FILE_SHARE_READ = 0x00000001;
        internal const uint OPEN_EXISTING = 3;
        internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        internal const uint DIGCF_PRESENT = 0x02;
        internal const uint DIGCF_INTERFACEDEVICE = 0x10;
        internal const int WM_DEVICECHANGE = 0x0219;
        internal const int DBT_DEVNODES_CHANGED = 0x0007;
        internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private const uint STDFU_NOERROR = 0x12340000;

        internal static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        /// <summary>
        /// Device interface classes: HID devices, DFU devices of the STDFU driver, and the WinUSB
        /// bootloaders.
        /// </summary>
        internal static readonly Guid HIDGuid = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        internal static readonly Guid STDFUGuid = new Guid("3FE809AB-FB91-4CB5-A643-69670D52366E");
        internal static readonly Guid WinUSBGuid = ZalbenoBootloader.Guid;

        private readonly Dictionary<IntPtr, List<IntPtr>> _notifications = new Dictionary<IntPtr, List<IntPtr>>();

        #region setupapi

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiGetClassDevsW")]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, uint memberIndex, ref DeviceInterfaceData deviceInterfaceData);

        /// <summary>
        /// The ANSI form: UsbHidPort sizes the detail header for it.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiGetDeviceInterfaceDetailA")]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInterfaceData deviceInterfaceData, IntPtr deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, ref uint requiredSize, IntPtr deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiGetDeviceInterfaceDetailA")]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInterfaceData deviceInterfaceData, ref DeviceInterfaceDetailData deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, ref uint requiredSize, IntPtr deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        #endregion

        #region kernel32

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateFileW")]
        internal static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int CloseHandle(IntPtr handle);

        #endregion

        #region hid

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetPreparsedData(IntPtr device, out IntPtr preparsedData);

        [DllImport("hid.dll", SetLastError = true, EntryPoint = "HidD_FreePreparsedData")]
        private static extern bool FreePreparsedData(IntPtr preparsedData);

        /// <summary>
        /// Frees the preparsed data and clears the pointer.
        /// </summary>
        internal static bool HidD_FreePreparsedData(ref IntPtr preparsedData)
        {
            bool freed = FreePreparsedData(preparsedData);
            preparsedData = IntPtr.Zero;
            return freed;
        }

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern int HidP_GetCaps(IntPtr preparsedData, out HidCaps capabilities);

        [DllImport("hid.dll", CharSet = CharSet.Unicode)]
        private static extern bool HidD_GetSerialNumberString(IntPtr device, StringBuilder buffer, int bufferLength);

        [DllImport("hid.dll", CharSet = CharSet.Unicode)]
        private static extern bool HidD_GetManufacturerString(IntPtr device, StringBuilder buffer, int bufferLength);

        [DllImport("hid.dll", CharSet = CharSet.Unicode)]
        private static extern bool HidD_GetProductString(IntPtr device, StringBuilder buffer, int bufferLength);

        private delegate bool HidStringReader(IntPtr device, StringBuilder buffer, int bufferLength);

        /// <summary>
        /// USB string descriptors hold at most 126 characters; null when the device has none.
        /// </summary>
        private static string ReadHidString(HidStringReader reader, IntPtr device)
        {
            var buffer = new StringBuilder(127);
            return reader(device, buffer, buffer.Capacity * 2) ? buffer.ToString() : null;
        }

        internal static string SerialString(IntPtr device) => ReadHidString(HidD_GetSerialNumberString, device);
        internal static string ManufacturerString(IntPtr device) => ReadHidString(HidD_GetManufacturerString, device);
        internal static string ProductString(IntPtr device) => ReadHidString(HidD_GetProductString, device);

        #endregion

        #region STDFU

        [DllImport("STDFU.dll", CharSet = CharSet.Ansi)]
        private static extern uint STDFU_Open(string devicePath, out IntPtr device);

        [DllImport("STDFU.dll")]
        private static extern uint STDFU_Close(ref IntPtr device);

        [DllImport("STDFU.dll")]
        private static extern uint STDFU_GetDeviceDescriptor(ref IntPtr device, ref UsbDeviceDescriptor descriptor);

        [DllImport("STDFU.dll", CharSet = CharSet.Ansi)]
        private static extern uint STDFU_GetStringDescriptor(ref IntPtr device, uint index, StringBuilder text, uint length);

        private static string GetDFUString(ref IntPtr device, byte index)
        {
            var text = new StringBuilder(256);
            return index != 0 && STDFU_GetStringDescriptor(ref device, index, text, (uint)text.Capacity) == STDFU_NOERROR ? text.ToString() : null;
        }

        /// <summary>
        /// Reads the product, manufacturer and serial strings of a device in DFU mode; false for
        /// any other device, whose strings come from hid.
        /// </summary>
        internal static bool GetDFUStrings(string devicePath, out string product, out string manufacturer, out string serial)
        {
            product = manufacturer = serial = null;
            if (devicePath.IndexOf(STDFUGuid.ToString(), StringComparison.OrdinalIgnoreCase) < 0 ||
                STDFU_Open(devicePath, out var device) != STDFU_NOERROR)
            {
                return false;
            }

            try
            {
                var descriptor = new UsbDeviceDescriptor();
                if (STDFU_GetDeviceDescriptor(ref device, ref descriptor) != STDFU_NOERROR) return false;

                product = GetDFUString(ref device, descriptor.iProduct);
                manufacturer = GetDFUString(ref device, descriptor.iManufacturer);
                serial = GetDFUString(ref device, descriptor.iSerialNumber);
                return true;
            }
            finally
            {
                STDFU_Close(ref device);
            }
        }

        #endregion

        #region user32 device notifications

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        /// <summary>
        /// Asks for WM_DEVICECHANGE messages on the window when devices of the interface class come
        /// or go.
        /// </summary>
        protected IntPtr RegisterForUsbEvents(IntPtr windowHandle, Guid classGuid)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE_1
            {
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = classGuid.ToByteArray(),
                dbcc_name = new char[255]
            };
            filter.dbcc_size = Marshal.SizeOf(filter);

            IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                IntPtr notification = RegisterDeviceNotification(windowHandle, buffer, DEVICE_NOTIFY_WINDOW_HANDLE);
                lock (_notifications)
                {
                    if (!_notifications.TryGetValue(windowHandle, out var handles)) _notifications[windowHandle] = handles = new List<IntPtr>();
                    handles.Add(notification);
                }
                return notification;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Ends every notification registered for the window.
        /// </summary>
        protected bool UnregisterForUsbEvents(IntPtr windowHandle)
        {
            List<IntPtr> handles;
            lock (_notifications)
            {
                if (!_notifications.TryGetValue(windowHandle, out handles)) return false;
                _notifications.Remove(windowHandle);
            }

            bool result = true;
            foreach (IntPtr handle in handles) result &= UnregisterDeviceNotification(handle);
            return result;
        }

        #endregion
    }
}
