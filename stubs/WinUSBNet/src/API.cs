// Stand-in for the MadWizard.WinUSBNet library (a .NET wrapper of the Windows WinUSB API), which no
// registry here serves: the setupapi.dll, winusb.dll and kernel32.dll entry points it goes through.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MadWizard.WinUSBNet
{
    internal static class API
    {
        private const string SetupApi = "setupapi.dll", WinUsb = "winusb.dll", Kernel32 = "kernel32.dll";

        internal const int DIGCF_PRESENT = 0x02, DIGCF_DEVICEINTERFACE = 0x10;
        internal const int ERROR_NO_MORE_ITEMS = 259;
        internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        private const uint GENERIC_READ = 0x80000000, GENERIC_WRITE = 0x40000000;
        private const int FILE_SHARE_READ = 1, FILE_SHARE_WRITE = 2, OPEN_EXISTING = 3, FILE_ATTRIBUTE_NORMAL = 0x80;
        internal const byte USB_DEVICE_DESCRIPTOR_TYPE = 1, USB_STRING_DESCRIPTOR_TYPE = 3;
        internal const int PIPE_TRANSFER_TIMEOUT = 3;

        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVICE_INTERFACE_DATA
        {
            public int cbSize;
            public Guid InterfaceClassGuid;
            public int Flags;
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct WINUSB_SETUP_PACKET
        {
            public byte RequestType;
            public byte Request;
            public ushort Value;
            public ushort Index;
            public ushort Length;
        }

        [DllImport(SetupApi, EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, int flags);

        [DllImport(SetupApi, SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, int memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        [DllImport(SetupApi, EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData, IntPtr detailData, int detailDataSize, out int requiredSize, IntPtr deviceInfoData);

        [DllImport(SetupApi, SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport(Kernel32, EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flags, IntPtr template);

        [DllImport(Kernel32, SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_Initialize(IntPtr deviceHandle, out IntPtr interfaceHandle);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_Free(IntPtr interfaceHandle);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_GetAssociatedInterface(IntPtr interfaceHandle, byte associatedInterfaceIndex, out IntPtr associatedInterfaceHandle);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_GetDescriptor(IntPtr interfaceHandle, byte descriptorType, byte index, ushort languageId, byte[] buffer, int bufferLength, out int lengthTransferred);

        /// <summary>Fills a USB_INTERFACE_DESCRIPTOR (9 bytes).</summary>
        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_QueryInterfaceSettings(IntPtr interfaceHandle, byte alternateInterfaceNumber, byte[] interfaceDescriptor);

        /// <summary>Fills a WINUSB_PIPE_INFORMATION (12 bytes, the pipe ID at offset 4).</summary>
        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_QueryPipe(IntPtr interfaceHandle, byte alternateInterfaceNumber, byte pipeIndex, byte[] pipeInformation);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_ControlTransfer(IntPtr interfaceHandle, WINUSB_SETUP_PACKET setupPacket, byte[] buffer, int bufferLength, out int lengthTransferred, IntPtr overlapped);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_WritePipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, int bufferLength, out int lengthTransferred, IntPtr overlapped);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_ReadPipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, int bufferLength, out int lengthTransferred, IntPtr overlapped);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_GetPipePolicy(IntPtr interfaceHandle, byte pipeId, int policyType, ref int valueLength, out int value);

        [DllImport(WinUsb, SetLastError = true)]
        internal static extern bool WinUsb_SetPipePolicy(IntPtr interfaceHandle, byte pipeId, int policyType, int valueLength, ref int value);

        /// <summary>Throws the last Win32 error when a call failed.</summary>
        internal static void Check(bool success)
        {
            if (!success)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        internal static IntPtr OpenDevice(string devicePath)
        {
            var handle = CreateFile(devicePath, GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE,
                IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
            Check(handle != INVALID_HANDLE_VALUE);
            return handle;
        }

        /// <summary>
        /// The device path of an enumerated interface, from its SP_DEVICE_INTERFACE_DETAIL_DATA_W
        /// (a 4-byte size, then the path; the size field counts 8 bytes on 64-bit, 6 on 32-bit).
        /// </summary>
        internal static string GetDevicePath(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA data)
        {
            SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref data, IntPtr.Zero, 0, out var size, IntPtr.Zero);
            var detail = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                Check(SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref data, detail, size, out size, IntPtr.Zero));
                return Marshal.PtrToStringUni(detail + 4);
            }
            finally
            {
                Marshal.FreeHGlobal(detail);
            }
        }
    }
}
