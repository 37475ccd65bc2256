/*
 * Tracks measurement devices by device path, from discovery to removal. USB HID devices with a
 * matching plugin driver, and demo drivers, get a driver instance. It stays in
 * UninitializedDevices from the Connect call until its initialization callback reports Successful
 * or NotApplicable, then moves to _connectedDevices; any other result disposes it. Initialize
 * wires the caller's callbacks, starts the arrival/removal message catcher and counts the present
 * USB devices, which StartInitialize then connects. Keep-awake goes on for the first connected
 * device and off when none remain. Application exit stops catching and resets every tracked
 * device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.USB;
using BelnoRo.Core.Windows;
using BelnoRo.Text;

namespace BelnoRo.Core
{
    /// <summary>
    /// Manages all the devices
    /// </summary>
    public static class DeviceManager
    {
        #region Fields

        /// <summary>
        /// Devices whose initialization succeeded, keyed by DeviceInfo.DevicePath; lookups,
        /// HasActiveChannel and the keep-awake decision read only this map.
        /// </summary>
        private static readonly ConcurrentDictionary<string, MeasurementDevice> _connectedDevices = new ConcurrentDictionary<string, MeasurementDevice>();
        /// <summary>
        /// Devices handed to Connect but not yet answered by DeviceInitialized. Removal and exit
        /// also search here, so a device unplugged during initialization is still disconnected,
        /// disposed or reset.
        /// </summary>
        private static readonly ConcurrentDictionary<string, MeasurementDevice> UninitializedDevices = new ConcurrentDictionary<string, MeasurementDevice>();
        /// <summary>
        /// A single port serves enumeration and the arrival and removal events, and is the parser
        /// given to the message catcher.
        /// </summary>
        private static readonly UsbHidPort UsbHandler = new UsbHidPort();

        private static readonly object Mutex = new object();
        private static readonly object InitMutex = new object();

        /// <summary>
        /// Written on every Initialize call, before the once-only check, and read by Initialize and
        /// StartInitialize to skip all USB scanning.
        /// </summary>
        private static bool _demoOnly = false;

        private static AtomicBool _initialized = new AtomicBool();
        private static readonly AtomicBool _demoDeviceConnected = new AtomicBool();
        private static IMessageCatcher _messageCatcher;

        /// <summary>
        /// When false, OnUSBArrival refuses every device, in scans and live arrivals alike, while
        /// removals are still processed.
        /// </summary>
        public static bool AcceptUSBArrival { get; set; } = true;

        #endregion

        #region Events

        /// <summary>
        /// When assigned, StartMessageCatcher hands the parser to this delegate instead of starting
        /// its own catcher, so _messageCatcher stays null and stopping does nothing.
        /// </summary>
        public static Action<IMessageParser> OverrideMessageCatcher;

        /// <summary>
        /// Private events: their only subscribers are the callbacks passed to Initialize.
        /// </summary>
        private static event Action<IDevice> DeviceConnected;
        private static event Action<IDevice> DeviceDisconnected;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns how many devices were found: USB devices that pass the arrival checks, plus the
        /// number of demo drivers when demos are shown. Example: showDemoDevices true with two USB
        /// devices gives 2 and no demos, because demos are added only at a USB count of 0. In
        /// demo-only mode 0 is passed, so demos always show.
        /// </summary>
        public static int Initialize(bool showDemoDevices, Action<IDevice> connected, Action<IDevice> disconnected, bool demoOnly = false)
        {
            _demoOnly = demoOnly;

            try
            {
                var deviceCount = 0;

                // The argument checks run before the once-only flag, so a call with a null
                // callback leaves the manager uninitialized.
                if (connected == null) { throw new ArgumentNullException("connected"); }
                if (disconnected == null) { throw new ArgumentNullException("disconnected"); }

                // When Set on the flag returns true the call returns 0 at once and its callbacks
                // are never subscribed. The flag is set before the work below, so a call that
                // later throws still leaves it set and a retry returns 0.
                if (_initialized.Set(true)) { return deviceCount; }

                Application.ApplicationExit += Application_ApplicationExit;

                DeviceConnected += connected;
                DeviceDisconnected += disconnected;

                StartMessageCatcher(UsbHandler);

                if (!_demoOnly)
                {
                    // This scan only counts devices; connecting them is left to StartInitialize.
                    deviceCount += InitHID(out var devices);
                    UsbHandler.UpdateDevices(false, devices);
                }

                if (MustShowDemoDevices(showDemoDevices || _demoOnly, _demoOnly ? 0 : deviceCount))
                {
                    // Demo devices show when asked for or in demo-only mode.
                    if(showDemoDevices || _demoOnly)
                    {
                        deviceCount += ShowDemoDevices();
                    }
                }

                return deviceCount;
            }
            catch (Exception exception)
            {
                // Every failure is logged, then rethrown with its original stack trace.
                Logger.Log(Source.DeviceManager, exception);
                throw;
            }
        }

        /// <summary>
        /// Connects the USB devices present now; unlike Initialize it subscribes to no events, and
        /// it does nothing in demo-only mode.
        /// </summary>
        public static void StartInitialize()
        {
            if (_demoOnly) return;
            StartInitHID();
        }

        public static string[] GetConnectedDevices()
        {
            return _connectedDevices.Values.Select(x => x.UniqueIdentifier).ToArray();
        }

        public static string[] GetConnectedDeviceSerieNumbers()
        {
            // Devices without a serial string are listed by their unique identifier instead.
            return _connectedDevices.Values.Select(x => x.DeviceInfo.SerialString ?? x.UniqueIdentifier).ToArray();
        }

        /// <summary>
        /// True when any connected device reports IsBusy; pending devices are not consulted.
        /// </summary>
        internal static bool HasActiveChannel => _connectedDevices.Values.Any(dev => dev.IsBusy);

        internal static MeasurementDevice[] ConnectedDevices => _connectedDevices.Values.ToArray();

        private static void StartMessageCatcher(IMessageParser parser)
        {
            if (OverrideMessageCatcher != null)
            {
                OverrideMessageCatcher(parser);
                return;
            }

            _messageCatcher = MessageCatcher.StartCatching(parser, "USB Device Arrival/Removal Catcher");
        }

        private static void StopMessageCatcher()
        {
            _messageCatcher?.Stop();
        }

        /// <summary>
        /// Teardown order: stop catching messages, disconnect demo devices, unsubscribe the HID
        /// handlers, then reset pending and connected devices; the maps themselves are not cleared.
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs args)
        {
            StopMessageCatcher();
            StopDemoDevices();
            DeInitHID();
            foreach (IDevice device in UninitializedDevices.Values) { device.Reset(false); }
            foreach (IDevice device in _connectedDevices.Values) { device.Reset(false); }
        }

        #endregion

        #region Device handling

        public static bool TryGetDevice(string uniqueIdentifier, out IDevice device)
        {
            try
            {
                // First throws InvalidOperationException when nothing matches. The catch turns
                // that, or any other failure during the search, into false with a null device. The
                // comparison is ordinal and case-sensitive.
                device = _connectedDevices.Values.First(dev => dev.UniqueIdentifier.Equals(uniqueIdentifier));
            }
            catch (Exception)
            {
                device = null;
            }

            return device != null;
        }

        public static bool TryGetDeviceBySerieNumber(string serialString, out IDevice device)
        {
            try
            {
                // Devices whose serial string is null are skipped rather than compared.
                device = _connectedDevices.Values.First(dev => dev.DeviceInfo.SerialString != null && dev.DeviceInfo.SerialString.Equals(serialString));
            }
            catch (Exception)
            {
                device = null;
            }

            return device != null;
        }

        // Call from the proper thread
        private static bool ConnectDevice(string devicePath, MeasurementDevice device)
        {
            try
            {
                // The device enters the pending map before Connect, so that DeviceInitialized and
                // removals can find it whenever they run. TryAdd leaves an existing entry for the
                // same path in place. True means only that Connect returned, not that
                // initialization succeeded.
                UninitializedDevices.TryAdd(devicePath, device);
                device.Connect(devicePath, DeviceInitialized);
                return true;
            }
            catch (Exception exception)
            {
                // On failure the device is told why and the error is logged. A sharing violation,
                // meaning the device is open elsewhere, is also shown to the user, and the pending
                // entry is dropped.
                device.NotifyConnectionFailed(exception.Message);
                device.Log(Source.DeviceManager, exception, "DeviceManager.ConnectDevice: Failed to connect the device");

                if (exception is HidDeviceException hidException && hidException.Win32ErrorCode == Win32ErrorCodes.ERROR_SHARING_VIOLATION)
                {
                    UserInteractions.TrySendMessage(MessageType.Error, "The device is already in use by another application and cannot be opened", "Access Violation Exception", true);
                }

                UninitializedDevices.TryRemove(devicePath, out _);
            }

            return false;
        }

        /// <summary>
        /// Initialization callback given to Connect. On success it moves the device from pending to
        /// connected. On any other result it reports and logs the failure, then disconnects and
        /// disposes the device.
        /// </summary>
        private static void DeviceInitialized(MeasurementDevice device, AuthenticationResult authenticationResult)
        {
            // A bootloader has no firmware to authenticate and no licence: it reports NotApplicable
            // and is connected so that it can be flashed.
            if (authenticationResult == AuthenticationResult.Successful || authenticationResult == AuthenticationResult.NotApplicable)
            {
                UninitializedDevices.TryRemove(device.DeviceInfo.DevicePath, out _);
                // AddOrUpdate replaces whatever device was stored under the same path.
                _connectedDevices.AddOrUpdate(device.DeviceInfo.DevicePath, device, (key, old) => device);

                // A count of exactly 1 means this is the first connected device, so keep-awake is
                // switched on once; a second device makes the count 2 and skips the call.
                if (_connectedDevices.Count == 1)
                {
                    PowerManager.KeepComputerAlive(true);
                }

                // Subscribers are told before the licence check, so a device with a missing or
                // damaged licence is still connected and announced.
                DeviceConnected?.Invoke(device);

                // NotApplicable results skip the licence check.
                if (authenticationResult == AuthenticationResult.Successful)
                {
                    ValidateDeviceLicense(device);
                }
            }
            else
            {
                // CalibrationLost and InvalidLicense get their own texts. The three firmware and
                // EEPROM outcomes show no dialog and are logged by enum name only. Any other
                // result gets a generic text naming it.
                string errorMessage = null;
                if (authenticationResult == AuthenticationResult.CalibrationLost)
                {
                    errorMessage = Utils.Format(Strings.TheFactoryCalibrationHasBeenLost, device.UniqueIdentifier);
                }
                else if (authenticationResult == AuthenticationResult.InvalidLicense)
                {
                    errorMessage = Utils.Format(Strings.NoDeviceLicenseSet, device.UniqueIdentifier);
                }
                else if (authenticationResult != AuthenticationResult.InvalidFirmwareChecksum && authenticationResult != AuthenticationResult.InvalidFirmwareVersion && authenticationResult != AuthenticationResult.InvalidEepromHash)
                {
                    errorMessage = Utils.Format(Strings.CouldNotInitializeDeviceMessage, device.UniqueIdentifier, authenticationResult);
                }

                if (errorMessage != null)
                {
                    UserInteractions.TrySendMessage(MessageType.Error, errorMessage, Strings.CouldNotInitializeDeviceTitle, true);
                }
                else
                {
                    errorMessage = authenticationResult.ToString();
                }

                device.LogError(Source.DeviceManager, errorMessage);
                UninitializedDevices.TryRemove(device.DeviceInfo.DevicePath, out _);

                // The device was never announced, so DeviceDisconnected is not raised; errors
                // while disconnecting or disposing are swallowed.
                try
                {
                    device.Disconnected("initialize failed");
                    device.Dispose();
                }
                catch (Exception) { /* ignored */ }
            }
        }

        /// <summary>
        /// A missing licence takes precedence over a damaged one. Either case shows one error
        /// dialog with fallback licence information and logs the same text.
        /// </summary>
        private static void ValidateDeviceLicense(IDevice device)
        {
            string title = null;

            if (!device.License.IsSet)
            {
                title = Utils.Format(Strings.NoDeviceLicenseSet, device.FullName);
            }
            else if (device.License.IsCorrupted)
            {
                title = Utils.Format(Strings.DamagedDeviceLicenseSet, device.FullName);
            }

            if (title == null) return;

            string message = title + "\r\n\r\n" + Strings.FallbackLicenseInformation;
            UserInteractions.TrySendMessage(MessageType.Error, message, title, true);
            device.LogError(Source.DeviceManager, message);
        }

        // Call from the proper thread
        private static bool TryReconnectDevice(string devicePath)
        {
            try
            {
                // Only reports whether the path is already in the connected map; nothing is
                // reopened here.
                return _connectedDevices.TryGetValue(devicePath, out _);
            }
            catch (Exception exception)
            {
                Logger.Log(Source.DeviceManager, exception, "Failed to reconnect device: " + exception.Message);
                return false;
            }
        }

        // Call from the proper thread
        private static bool DisconnectDevice(string devicePath, string source)
        {
            // Looks in the connected map first, then in pending. An unknown path returns true with
            // nothing done, so a repeated removal of the same path has no effect.
            if (!_connectedDevices.TryRemove(devicePath, out var device) && !UninitializedDevices.TryRemove(devicePath, out device)) { return true; }

            // The device is told first, then the port forgets the path. Subscribers and the
            // keep-awake check run while the object is still alive, and Dispose comes last. A
            // pending device that was never announced as connected also raises DeviceDisconnected
            // here.
            device.Disconnected(source);
            UsbHandler.DeviceRemoved(devicePath);

            DeviceDisconnected?.Invoke(device);

            // No devices connected, allow the computer to sleep
            if (!_connectedDevices.Any())
            {
                PowerManager.KeepComputerAlive(false);
            }
            
            device.Dispose();
            return true;
        }

        #endregion

        #region Demo device handling

        private static bool MustShowDemoDevices(bool showDemoDevices, int deviceCount)
        {
            // True only when demos were requested and no device was counted: (true, 0) gives true
            // and (true, 1) gives false.
            return showDemoDevices && deviceCount == 0;
        }

        /// <summary>
        /// The count is the number of demo drivers. It is returned at once while a background
        /// thread connects them, so it does not reflect which connections later succeed.
        /// </summary>
        private static int ShowDemoDevices()
        {
            var deviceCount = 0;

            deviceCount += DemoDeviceCount();
            Utils.StartGlobalThread(ConnectDemoDevices, "Add demo device", true, ApartmentState.MTA);
            return deviceCount;
        }

        private static int DemoDeviceCount()
        {
            return PluginManager.GetDeviceDrivers().Count(info => info.ConnectionType == ConnectionType.DemoDevice);
        }

        /// <summary>
        /// Waits one second, then proceeds only when Set(true) on the demo flag returns false, and
        /// connects one instance per demo driver type.
        /// </summary>
        public static void ConnectDemoDevices()
        {
            Thread.Sleep(1000);

            if (_demoDeviceConnected.Set(true))
            {
                return;
            }

            foreach (DriverInfo info in PluginManager.GetDeviceDrivers())
            {
                if (info.ConnectionType == ConnectionType.DemoDevice &&
                    TryCreateDemoDeviceDriver(info.Driver, out MeasurementDevice device))
                {
                    // The path is the connection type name, then "://", then the driver's full
                    // type name.
                    ConnectDevice(CreateDemoDevicePath(device), device);
                }
            }
        }

        /// <summary>
        /// Looks the driver entry up again by type and creates an instance with a null serial. Only
        /// an InvalidOperationException, such as First finding no entry, becomes false; other
        /// exceptions propagate.
        /// </summary>
        private static bool TryCreateDemoDeviceDriver(Type type, out MeasurementDevice device)
        {
            try
            {
                DriverInfo driverInfo = PluginManager.GetDeviceDrivers().First(info => info.ConnectionType == ConnectionType.DemoDevice &&
                                                                           info.Driver == type);
                device = driverInfo.CreateDriverInstance(null);
            }
            catch (InvalidOperationException)
            {
                device = null;
            }

            return device != null;
        }

        private static string CreateDemoDevicePath(MeasurementDevice device)
        {
            return Utils.Format("{0}://{1}", device.DeviceInfo.DriverInfo.ConnectionType, device.GetType());
        }

        /// <summary>
        /// Proceeds only when Set(false) returns true, then disconnects each connected demo device.
        /// Removing from a ConcurrentDictionary while enumerating it is allowed. Demo devices still
        /// pending are not touched.
        /// </summary>
        public static void DisconnectDemoDevices()
        {
            if (!_demoDeviceConnected.Set(false))
            {
                return;
            }

            foreach (var device in _connectedDevices.Values.Where(device => device.DeviceInfo.DriverInfo.ConnectionType == ConnectionType.DemoDevice))
            {
                DisconnectDevice(device.DeviceInfo.DevicePath, "demo disconnect");
            }
        }

        public static void StopDemoDevices()
        {
            DisconnectDemoDevices();
        }

        /// <summary>
        /// The setter only changes the flag and connects or disconnects nothing. The value still
        /// decides whether later ConnectDemoDevices and DisconnectDemoDevices calls proceed.
        /// </summary>
        public static bool DemoDeviceConnected
        {
            get => _demoDeviceConnected;
            set => _demoDeviceConnected.Set(value);
        }

        #endregion

        #region USB handling

        /// <summary>
        /// Subscribes the live arrival and removal handlers, then counts the listed devices that
        /// pass OnUSBArrival in check-only mode. A driver instance is created for each but not
        /// connected. A null list yields 0 and a null devices output.
        /// </summary>
        private static int InitHID(out UsbDeviceInfo[] devices)
        {
            var deviceCount = 0;

            UsbHandler.OnDeviceArrived += llOnUSBArrival;
            UsbHandler.OnDeviceRemoved += OnUSBRemoval;

            UsbDeviceInfo[] list = UsbHandler.GetDeviceList(true, PluginManager.HasDeviceDriverFor);
            devices = list;

            if (list == null) return deviceCount;

            return list.Count(deviceInfo => OnUSBArrival(null, deviceInfo, true));
        }

        // Init connected usb devices, without starting threads
        private static void StartInitHID()
        {
            // Enumerates again and connects each device; devices with no driver, or without a
            // serial number or path, are skipped.
            UsbDeviceInfo[] list = UsbHandler.GetDeviceList(true, PluginManager.HasDeviceDriverFor);
            if (list != null)
            {
                foreach (UsbDeviceInfo deviceInfo in list)
                { OnUSBArrival(null, deviceInfo, false); }
            }
        }

        private static void DeInitHID()
        {
            UsbHandler.OnDeviceArrived -= llOnUSBArrival;
            UsbHandler.OnDeviceRemoved -= OnUSBRemoval;
        }

        /// <summary>
        /// Called by the <see cref="UsbHidPort"/> when a device has connected
        /// </summary>
        private static bool llOnUSBArrival(object sender, UsbDeviceInfo info)
        {
            return OnUSBArrival(sender, info, false);
        }
        
        private static bool OnUSBArrival(object sender, UsbDeviceInfo info, bool checkOnly)
        {
            // Checked in order: arrivals switched off, then an empty serial number or device path;
            // each returns false before any driver is created.
            if (!AcceptUSBArrival) { return false; }
            Logger.Debug(Source.DeviceManager, "Arrival of {0}", info.DevicePath);
            if (string.IsNullOrEmpty(info.SerialNumber) || string.IsNullOrEmpty(info.DevicePath)) { return false; }

            try
            {
                if (TryCreateUSBDeviceDriver(info.VendorID, info.ProductID, info.Product, info.SerialNumber, out var device))
                {
                    // In check-only mode a created driver counts as found and is not connected.
                    return checkOnly || ConnectDevice(info.DevicePath, device);
                }
            }
            catch (TargetInvocationException exception)
            {
                // Only a TargetInvocationException is logged and turned into false; other
                // exceptions reach the caller.
                Logger.Log(Source.DeviceManager, exception, "DeviceManager.OnUSBArival: Failed to create the device driver");
            }

            return false;
        }

        private static bool OnUSBRemoval(object sender, UsbDeviceInfo info)
        {
            return USBRemoval(info.DevicePath, false);
        }

        /// <summary>
        /// Takes the same removal path as a USB removal event, given only the device path.
        /// </summary>
        internal static void _HIDDisconnected(string devicePath)
        {
            USBRemoval(devicePath, false);
        }

        private static bool USBRemoval(string devicePath, bool fromArrival)
        {
            // Any non-empty path returns true, whether or not a device was tracked under it.
            if (string.IsNullOrEmpty(devicePath)) return false;
            Logger.Debug(Source.DeviceManager, "Removal of '{0}'", devicePath);
            DisconnectDevice(devicePath, "USB removal from connected");
            return true;
        }

        private static bool TryCreateUSBDeviceDriver(int vendorID, int productID, string productString, string serial, out MeasurementDevice device)
        {
            try
            {
                // A driver matches on vendor ID, product ID and USB connection type. An empty
                // ProductString acts as a wildcard; otherwise it must equal the reported product
                // string exactly. The first match in driver-list order wins, so a wildcard entry
                // listed before an exact one shadows it.
                DriverInfo driverInfo = PluginManager.GetDeviceDrivers().First(info => info.VendorID == vendorID &&
                                                                           info.ProductID == productID &&
                                                                           info.ConnectionType == ConnectionType.USB &&
                                                                           (string.IsNullOrEmpty(info.ProductString) ||
                                                                            info.ProductString.Equals(productString)));
                // The USB serial number is handed to the new driver instance.
                device = driverInfo.CreateDriverInstance(serial);
            }
            catch (InvalidOperationException)
            {
                device = null;
            }

            return device != null;
        }

        #endregion
    }
}
