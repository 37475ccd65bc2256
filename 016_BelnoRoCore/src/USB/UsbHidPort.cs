/*
 * Keeps a live list of USB devices found under the HID, DFU and WinUSB interface classes and
 * raises arrival and removal events when that list changes. A WM_DEVICECHANGE message with
 * DBT_DEVNODES_CHANGED arms a one-shot timer, and its callback enumerates devices through
 * GetDeviceList. GetDeviceList walks the SetupDi interface lists and hands each path to
 * GetDeviceInfo, which parses vid/pid from the path, applies the stored checker and opens the
 * device to read its strings. UpdateDevices then diffs the result against _currentDevices under
 * _mutex and fires events. RegisterHandle must receive a window handle before device notifications
 * arrive.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Windows;
using BelnoRo.Text;
using DalteVo.Firmware.LibUSB;
using MadWizard.WinUSBNet;

namespace BelnoRo.Core.USB
{
    /// <summary>
    /// Win32 constants, GUIDs and calls such as CreateFile and the SetupDi functions are used
    /// unqualified here and come from the NativeMethods base.
    /// </summary>
    class UsbHidPort : NativeMethods, IMessageParser, IDisposable
    {
        #region Interface
        /// <summary>
        /// Handlers receive this port as sender and the device that appeared or vanished.
        /// </summary>
        public delegate bool UsbDeviceChangeEventHandler(object sender, UsbDeviceInfo info);

        /// <summary>
        /// UpdateDevices raises both the general and the "Specified" events for every changed
        /// device, general first. Neither pair is filtered by ProductId or VendorId.
        /// </summary>
        public event UsbDeviceChangeEventHandler OnSpecifiedDeviceArrived;
        public event UsbDeviceChangeEventHandler OnSpecifiedDeviceRemoved;

        public event UsbDeviceChangeEventHandler OnDeviceArrived;
        public event UsbDeviceChangeEventHandler OnDeviceRemoved;

        /// <summary>
        /// ProductId and VendorId only build the "vid_xxxx&amp;pid_xxxx" filter in GetDeviceList.
        /// For example, VendorId 0x1A2B and ProductId 0x00FF give "vid_1a2b&amp;pid_00ff". Both
        /// default to zero.
        /// </summary>
        int _productID;
        public int ProductId
        {
            get { return _productID; }
            set { _productID = value; }
        }

        int _vendorID;
        public int VendorId
        {
            get { return _vendorID; }
            set { _vendorID = value; }
        }



        /// <summary>
        /// Set to HIDGuid in the constructor and registered for notifications by RegisterHandle.
        /// </summary>
        public Guid DeviceClass { get; }

        /// <summary>
        /// Snapshot keyed by DevicePath. It is replaced as a whole array under _mutex rather than
        /// changed in place.
        /// </summary>
        UsbDeviceInfo[] _currentDevices = new UsbDeviceInfo[0];


        /// <summary>
        /// Guards _currentDevices and the WinUSB open in GetDeviceInfo. Monitor locks are
        /// reentrant, so EnumerateDevices can hold it while UpdateDevices and GetDeviceInfo take it
        /// again on the same thread.
        /// </summary>
        private readonly object _mutex = new object();
        /// <summary>
        /// Drops the exact path from the snapshot without raising events. If the path shows up in a
        /// later enumeration, it counts as added.
        /// </summary>
        public void DeviceRemoved(string devicePath)
        {
            lock (_mutex)
            {
                _currentDevices = _currentDevices.Where(i => i.DevicePath != devicePath).ToArray();
            }
        }

        /// <summary>
        /// Diff by path. For example, old {A,B} and new {B,C} give removed {A} and added {C}. A
        /// null list counts as empty, so every known device is reported removed.
        /// </summary>
        public void UpdateDevices(bool triggerEvents, UsbDeviceInfo[] devices)
        {
            if (devices == null)
            {
                devices = new UsbDeviceInfo[0];
            }

            List<UsbDeviceInfo> removed;
            List<UsbDeviceInfo> added;
            lock (_mutex)
            {
                // Both lists compare DevicePath only, so a device whose strings changed but whose
                // path did not is neither added nor removed.
                removed = _currentDevices.Where(info => !devices.Select(s => s.DevicePath).Contains(info.DevicePath)).ToList();
                added =
                    devices.Where(dev => !_currentDevices.Select(inf => inf.DevicePath).Contains(dev.DevicePath))
                        .ToList();

                // Devices flagged FailedToOpen stay out of the stored baseline unless UsedByUs,
                // even though they are still in added for this call.
                _currentDevices = devices.Where(d => !d.FailedToOpen || d.UsedByUs).ToArray();
            }

            // Events are raised after the lock is released, so handlers run without holding
            // _mutex.
            if (!triggerEvents)
                return;

            // All arrivals are raised before any removals.
            foreach (var i1 in added)
            {
                OnDeviceArrived?.Invoke(this, i1);
                OnSpecifiedDeviceArrived?.Invoke(this, i1);
            }

            foreach (var i2 in removed)
            {
                OnDeviceRemoved?.Invoke(this, i2);
                OnSpecifiedDeviceRemoved?.Invoke(this, i2);
            }
        }


        /// <summary>
        /// Both notifications ignore their arguments and re-enumerate everything. They pass
        /// PluginManager.HasDeviceDriverFor, which GetDeviceList stores as the vid/pid checker.
        /// </summary>
        internal void DeviceArrival(object sender, EventArgs args)
        {
            //HID Arrival
            UpdateDevices(true, GetDeviceList(true, PluginManager.HasDeviceDriverFor));
        }

        internal void DeviceRemoval(object sender, EventArgs args)
        {
            // HID Removal
            UpdateDevices(true, GetDeviceList(true, PluginManager.HasDeviceDriverFor));
        }
        #endregion

        /// <summary>
        /// Registers the window for two device-interface classes: DeviceClass and STDFUGuid. The
        /// window handle is kept so Dispose can unregister.
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
            // Register to receive notifications when a device is attached or removed
            usb_hid_event_handle = RegisterForUsbEvents(handle, DeviceClass);
            usb_dfu_event_handler = RegisterForUsbEvents(handle, STDFUGuid);
            _handle = handle;
        }

        public void UnregisterHandle(IntPtr handle)
        {
            UnregisterForUsbEvents(handle);
        }

        private IntPtr usb_hid_event_handle = IntPtr.Zero;
        private IntPtr usb_dfu_event_handler = IntPtr.Zero;
        private IntPtr _handle = IntPtr.Zero;

        /// <summary>
        /// Lowercase markers. GetDeviceList lowercases each path before calling GetDeviceInfo, so
        /// the ordinal searches below match.
        /// </summary>
        const string VID_STRING = "vid_";
        const string PID_STRING = "pid_";

        /// <summary>
        /// Returns true when the path parses, passes HasDriverFor and, if connected, yields device
        /// strings or is recognised as held by this program. Any exception is caught at the bottom
        /// and turned into false.
        /// </summary>
        bool GetDeviceInfo(string strDevicePath, out UsbDeviceInfo deviceInfo, bool connected, bool enumerateOnly)
        {
            IntPtr hFile = InvalidHandleValue;
            deviceInfo = new UsbDeviceInfo();

            try
            {
                if (string.IsNullOrEmpty(strDevicePath))
                    return false;

                // The path is cut just after its last '}', so "...{guid}\extra" keeps everything
                // up to and including "}".
                int i = strDevicePath.LastIndexOf('}');
                if (i < 0)
                    return false;

                int pIndex1 = strDevicePath.IndexOf(VID_STRING, StringComparison.Ordinal);
                if (pIndex1 < 0)
                    return false;
                pIndex1 += VID_STRING.Length;

                int pIndex2 = strDevicePath.IndexOf(PID_STRING, StringComparison.Ordinal);
                if (pIndex2 < 0)
                    return false;
                pIndex2 += PID_STRING.Length;

                try
                {
                    deviceInfo.DevicePath = strDevicePath.Substring(0, i + 1);
                    // Reads four hex digits after each marker. For example, "vid_1a2b" gives
                    // 0x1A2B = 6699. Non-hex text returns false here. A path too short for
                    // Substring throws ArgumentOutOfRangeException, which the outer catch swallows
                    // without logging.
                    deviceInfo.VendorID = Convert.ToInt32(strDevicePath.Substring(pIndex1, 4), 16);
                    deviceInfo.ProductID = Convert.ToInt32(strDevicePath.Substring(pIndex2, 4), 16);
                }
                catch (FormatException)
                {
                    return false;
                }

                // With no checker stored, HasDriverFor accepts every vid/pid.
                if (!HasDriverFor(deviceInfo.ProductID, deviceInfo.VendorID))
                {
                    return false;
                }

                // With connected false, only parsing and the driver check run. GetDeviceList
                // always passes true.
                if (!connected)
                    return true;


                // Attempt to open the device several times in succesion. This is to
                // circumvent a problem with Microsoft WinUSB during high cpu utility
                int tries = 10;
                Exception lastError = null;
                // Pre-decrement runs the body ten times, for tries 9 down to 0. Each attempt
                // sleeps 250 ms first, so this loop can take about 2.5 s.
                while (--tries >= 0)
                {
                    WinUSBDevice device = null;
                    try
                    {
                        Thread.Sleep(250);
                        var devs = USBDevice.GetDevices(NativeMethods.WinUSBGuid);
                        var di = devs.FirstOrDefault(di2 => di2.DevicePath == strDevicePath);
                        // A path missing from the WinUSB list leaves the loop. If no earlier
                        // attempt threw, control falls through to the CreateFile route. If one
                        // did, the stored error is rethrown below.
                        if (di == null)
                            break;

                        lock (_mutex)
                        {
                            // The device is opened, read and disposed inside the lock, so only one
                            // thread opens a WinUSB device through this port at a time.
                            device = new WinUSBDevice(di);
                            deviceInfo.SerialNumber = device.SerialNumber;
                            deviceInfo.Manufacturor = device.Manufacturer;
                            deviceInfo.Product = device.Product;
                            device.Dispose();
                        }

                        // Success through WinUSB skips the CreateFile route entirely.
                        return true;
                    }
                    catch (Exception e)
                    {
                        lastError = e;
                        device?.Dispose();
                    }
                }

                if (lastError != null)
                {
                    Logger.Warning(Source.Global, $"Throwing exception {lastError.GetType().Name}: ({lastError.Message})");
                    // The rethrow is still inside the outer try, so the outer catch logs it and
                    // the method returns false.
                    throw lastError;
                }

                tries = 20;
                // Post-decrement allows 21 attempts, for tries 20 down to 0, each failure followed
                // by a 250 ms sleep, which is about 5 s at most.
                while ((hFile == InvalidHandleValue) && tries-- >= 0)
                {
                    // With enumerateOnly set, only read access is requested, and other readers are
                    // still allowed to share the handle.
                    hFile = CreateFile(strDevicePath, GENERIC_READ | (enumerateOnly ? 0 : GENERIC_WRITE),
                        FILE_SHARE_READ, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_OVERLAPPED, IntPtr.Zero);

                    if (hFile == InvalidHandleValue)
                    {
                        System.Threading.Thread.Sleep(250);
                    }
                }

                if (hFile != InvalidHandleValue)
                {
                    // DFU strings are tried first. The HID string queries on the open handle are
                    // used only when that lookup fails.
                    if (!GetDFUStrings(strDevicePath, out deviceInfo.Product, out deviceInfo.Manufacturor, out deviceInfo.SerialNumber))
                    {
                        deviceInfo.SerialNumber = SerialString(hFile);
                        deviceInfo.Manufacturor = ManufacturerString(hFile);
                        deviceInfo.Product = ProductString(hFile);
                    }
                    CloseHandle(hFile);
                    // The handle is reset after closing so the finally block does not close it a
                    // second time.
                    hFile = InvalidHandleValue;
                }
                else
                {
                    int error = Marshal.GetLastWin32Error();
                    string message = new Win32Exception(error).Message;

                    // Ignore devices we're already aware of! 
                    lock (_mutex)
                    {
                        // A sharing violation on a path already in the snapshot means the device
                        // is one this program holds. It is returned as UsedByUs so UpdateDevices
                        // keeps it.
                        if (enumerateOnly && (error == (int)Win32ErrorCodes.ERROR_SHARING_VIOLATION) && _currentDevices.Any(d => d.DevicePath == strDevicePath))
                        {
                            deviceInfo.UsedByUs = true;
                            return true;
                        }
                    }

                    // Each failing path is reported once per port instance. Later failures on that
                    // path return false silently.
                    if (_erroneousDevices.Contains(strDevicePath))
                    {
                        return false;
                    }
                    
                    _erroneousDevices.Add(strDevicePath);

                    StringBuilder text = new StringBuilder();
                    text.AppendFormat(Strings.FailedToOpenDeviceMessage, error, message);
                    text.Append(StringifyWindowsErrorCode(error));

                    // File-not-found errors are only logged. Every other error also goes to the
                    // user as a message.
                    if (error != (int)Win32ErrorCodes.ERROR_FILE_NOT_FOUND)
                    {
                        UserInteractions.TrySendMessage(MessageType.Error,
                            text.ToString(), Strings.FailedToOpenDeviceTitle, true);
                    }

                    Logger.Error(Source.DeviceManager, text.ToString());
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // ArgumentException and its subclasses, such as the Substring range error, are
                // swallowed without logging.
                if (!(ex is ArgumentException))
                    Logger.Log(Source.DeviceManager, ex);
                // Something went really wrong
            }
            finally
            {
                // Closes a handle left open when an exception interrupted the steps after
                // CreateFile.
                if (hFile != InvalidHandleValue)
                {
                    CloseHandle(hFile);
                }
            }
            return false;
        }

        /// <summary>
        /// Codes 5 and 32 add an explanatory sentence after a blank line. Any other code adds
        /// nothing.
        /// </summary>
        private string StringifyWindowsErrorCode(int error)
        {
            switch (error)
            {
                case 5:
                    return "\n\n" + Strings.FailedBecauseOfRights;
                case 32:
                    return "\n\n" + Strings.FailedBecauseAlreadyInUse;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Check to see if vid and pid matches those of any supported tester hardware
        /// </summary>
        internal bool HasDriverFor(int productID, int vendorID)
        {
            // A null checker means no vid/pid filtering at all.
            return _usbProductVendorChecker == null || _usbProductVendorChecker(productID, vendorID);
        }

        /// <summary>
        /// Stored by GetDeviceList whenever it receives a non-null checker. It persists across
        /// calls.
        /// </summary>
        private Func<int, int, bool> _usbProductVendorChecker;

        /// <summary>
        /// Created without a due time, so it does nothing until ParseMessages calls Change.
        /// </summary>
        private readonly System.Threading.Timer _enumerateTimer;

        private readonly ConcurrentBag<string> _erroneousDevices = new ConcurrentBag<string>();

        /// <summary>
        /// Runs on a thread-pool thread. It holds _mutex through the whole enumeration, including
        /// the retry sleeps in GetDeviceInfo, so DeviceRemoved on other threads waits.
        /// </summary>
        void EnumerateDevices(object state)
        {
            lock (_mutex)
            {
                var deviceInfos = GetDeviceList(true, PluginManager.HasDeviceDriverFor);
                UpdateDevices(true, deviceInfos);
            }
        }

        public void ParseMessages(ref Message m)
        {
            var productVendor = Utils.Format("vid_{0:x4}&pid_{1:x4}", VendorId, ProductId);

            if ((m.Msg != WM_DEVICECHANGE))
                return;

            int wParam = m.WParam.ToInt32();

            switch (wParam)
            {
                case DBT_DEVNODES_CHANGED:
                    // Each DBT_DEVNODES_CHANGED resets the one-shot due time to 100 ms. A burst of
                    // messages therefore produces a single enumeration 100 ms after the last one.
                    _enumerateTimer.Change(100, System.Threading.Timeout.Infinite);
                    break;

                default:
                    break;
            }

        }

        private string GetDeviceName(Message m)
        {
            try
            {
                // *********************************************
                // get the name of the usb device that was changed
                // *********************************************
                var devBroadcastDeviceInterface = new DEV_BROADCAST_DEVICEINTERFACE_1();
                var devBroadcastHeader = new DEV_BROADCAST_HDR();

                Marshal.PtrToStructure(m.LParam, devBroadcastHeader);

                if (devBroadcastHeader.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
                {
                    // The name length in chars is derived from the header size. For example,
                    // dbch_size 60 gives (60 - 28) / 2 = 16 chars, in a buffer of 17.
                    var deviceNameSize = Convert.ToInt32((devBroadcastHeader.dbch_size - 28) / 2);
                    devBroadcastDeviceInterface.dbcc_name = new char[deviceNameSize + 1];
                    Marshal.PtrToStructure(m.LParam, devBroadcastDeviceInterface);

                    return new string(devBroadcastDeviceInterface.dbcc_name, 0, deviceNameSize);
                }
            }
            catch (Exception)
            {
            }

            // Reached for non-interface broadcasts and for any marshalling failure.
            return "";
        }
        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregistering runs both from Dispose and from the finalizer. Managed components are
        /// disposed only when disposing is true.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            UnregisterHandle(_handle);

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// With both ids left at zero, the filter string is "vid_0000&amp;pid_0000", so callers
        /// either set the ids or pass ignorePidVid.
        /// </summary>
        public UsbHidPort()
        {
            _productID = 0;
            _vendorID = 0;
            DeviceClass = HIDGuid;

            // http://stackoverflow.com/questions/12904945/get-the-device-instance-id-when-a-usb-device-is-plugged-in

            _enumerateTimer = new System.Threading.Timer(EnumerateDevices);
        }

        /// <summary>
        /// The finalizer still unregisters the stored window handle, through Dispose(false).
        /// </summary>
        ~UsbHidPort()
        {
            Dispose(false);
        }
        #region NativeMethods

        private static string GetDevicePath(IntPtr hInfoSet, ref DeviceInterfaceData oInterface)
        {

            var oDetail = new DeviceInterfaceDetailData
            {
                Size = (IntPtr.Size == 8) ? 8 : 5
            };

            uint iSize = 0;
            // First call with no buffer only asks for the required size. If it unexpectedly
            // succeeds, there is no path to return, so the method returns null.
            if (SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface,
                IntPtr.Zero, 0, ref iSize, IntPtr.Zero))
                return null;

            if (!SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, ref oDetail, iSize, ref iSize, IntPtr.Zero))
                return null;

            return oDetail.DevicePath;
        }

        /// <summary>
        /// Returns null, not an empty array, when no device qualifies. UpdateDevices treats that
        /// null as an empty list. A null checker keeps the one stored earlier.
        /// </summary>
        public UsbDeviceInfo[] GetDeviceList(bool ignorePidVid, Func<int, int, bool> usbProductVendorChecker)
        {
            string productVendor = Utils.Format("vid_{0:x4}&pid_{1:x4}", _vendorID, _productID);
            List<UsbDeviceInfo> deviceInfos = new List<UsbDeviceInfo>();

            // The three classes are enumerated in this order. A device exposed under several
            // classes can appear once per interface path.
            Guid[] guids = { HIDGuid, STDFUGuid, WinUSBGuid };

            if (usbProductVendorChecker != null)
                _usbProductVendorChecker = usbProductVendorChecker;

            foreach (Guid guid in guids)
            {
                var g = guid;
                // The info set for each class is destroyed in the finally block before the next
                // class is enumerated.
                IntPtr hInfoSet = SetupDiGetClassDevs(ref g, IntPtr.Zero, IntPtr.Zero,
                        DIGCF_PRESENT | DIGCF_INTERFACEDEVICE);

                try
                {
                    // Create an object to hold device interface data
                    DeviceInterfaceData oInterface = new DeviceInterfaceData();
                    oInterface.Size = Marshal.SizeOf(oInterface);

                    // Retrieve all devices of class, devices not present or connected will not be retrieved
                    for (int i = 0; SetupDiEnumDeviceInterfaces(hInfoSet,
                        IntPtr.Zero, ref g, (uint)i, ref oInterface); i++)
                    {

                        string devicePath =
                            GetDevicePath(hInfoSet, ref oInterface);

                        // With ignorePidVid false, the ordinal search needs the path to contain
                        // the lowercase vid/pid string.
                        if (devicePath != null && (ignorePidVid || devicePath.IndexOf(productVendor, StringComparison.Ordinal) >= 0))
                        {
                            UsbDeviceInfo info;
                            // connected and enumerateOnly are both true, so each device is opened
                            // read-only just to read its strings.
                            if (GetDeviceInfo(devicePath.ToLower(), out info, true, true))
                            {
                                deviceInfos.Add(info);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // GetDeviceInfo catches its own errors, so exceptions reaching here come from
                    // the SetupDi calls or GetDevicePath. They are rethrown as HidDeviceException.
                    throw HidDeviceException.GenerateError(ex.ToString());
                }
                finally
                {
                    SetupDiDestroyDeviceInfoList(hInfoSet);
                }
            }

            if (deviceInfos.Count > 0)
                return deviceInfos.ToArray();

            return null;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
