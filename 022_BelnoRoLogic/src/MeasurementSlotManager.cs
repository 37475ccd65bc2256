/*
 * Tracks the measurement devices reported by DeviceManager and exposes their battery slots for
 * bulk stop and save actions. Initialize checks the referenced BelnoRo assemblies, hands the
 * connect and disconnect handlers to DeviceManager, sizes the startup progress monitor from the
 * initial device count and then starts discovery. Connected wrappers sit in _connectedDevices
 * keyed by UniqueIdentifier. On disconnect they move to _disconnectedDevices and are reused when
 * the same identifier reconnects, so their slots stay reachable through ActiveBatterySlots.
 * Dispose, which also runs on application exit, disposes the wrappers in both dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Services;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Text;

namespace BelnoRo.Logic
{
    /// <summary>
    /// Manages all hardware measurement slots including User interaction and global logging
    /// </summary>
    public static class MeasurementSlotManager
    {
        /// <summary>
        /// Raised synchronously inside the connect handler after the wrapper is stored and hooked,
        /// so subscribers already find it in ConnectedDevices.
        /// </summary>
        public static event Action<IMeasurementDevice> DeviceConnected;
        /// <summary>
        /// Raised with the wrapper after it has moved to _disconnectedDevices, where its busy slots
        /// still show in ActiveBatterySlots.
        /// </summary>
        public static event Action<IMeasurementDevice> DeviceDisconnected;

        private const string HardwareDeviceFoundIdentifier = "HardwareDeviceFound";
        private static readonly AtomicBool _initialized = new AtomicBool();

        /// <summary>
        /// Keys are IDevice.UniqueIdentifier, and ConnectedBatterySlots and ConnectedDevices read
        /// only these values.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AManagedMeasurementDevice> _connectedDevices =
            new ConcurrentDictionary<string, AManagedMeasurementDevice>();

        /// <summary>
        /// Holds the wrappers of unplugged devices, so a reconnect with the same identifier reuses
        /// the wrapper instead of building a new one.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AManagedMeasurementDevice> _disconnectedDevices =
            new ConcurrentDictionary<string, AManagedMeasurementDevice>();

        //number of per device initializing wait time. because the initializing timeout is not per device but global
        private const int DeviceIninitializingTimeoutPerDevice = 2000;
        /// <summary>
        /// Stored only while startup discovery is tracked, and ProgressFinished clears it so later
        /// connects stop stepping it.
        /// </summary>
        private static IProgressMonitor _initializeProgressMonitor;

        #region Public Members

        /// <summary>
        /// A failed or throwing core check returns before any handler is given to DeviceManager,
        /// and the exit hook is added last, so Dispose runs on ApplicationExit only after a full
        /// start.
        /// </summary>
        public static void Initialize(IProgressMonitor monitor, bool demoOnly = false)
        {
            if (_initialized.Set()) return;

            try
            {
                if (!HasValidCore())
                    return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(null, ex.Message,
                    ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The handlers and the progress monitor are set up before StartInitialize, so connects
            // raised by discovery find both ready.
            var initialDeviceCount = DeviceManager.Initialize(false,
                MeasurmentDeviceConnected,
                MeasurmentDeviceDisconnected, demoOnly);

            InitializeProgressMonitor(monitor, initialDeviceCount);
            DeviceManager.StartInitialize();

            Application.ApplicationExit += Application_ApplicationExit;
        }

        /// <summary>
        /// Loads and validates every assembly referenced by the caller whose name starts with
        /// "BelnoRo.". A failing assembly makes the result false, but the loop still checks the
        /// rest, and exceptions from Assembly.Load reach the message box in Initialize.
        /// </summary>
        private static bool HasValidCore()
        {
            var valid = true;
            //Check the core dependencies
            var calling = Assembly.GetCallingAssembly();
            foreach (var refName in calling.GetReferencedAssemblies())
            {
                if (!refName.Name.StartsWith("BelnoRo.")) continue;
                var refas = Assembly.Load(refName);
                if (!PluginValidator.ValidPlugin(calling, refas).Valid)
                    valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Initializes the given progress monitor with a step count. The progress timeout begins when the first device is discovered
        /// </summary>
        /// <param name="monitor">The progressmonitor</param>
        /// <param name="initialDeviceCount">How many devices are there to discover at startup</param>
        private static void InitializeProgressMonitor(IProgressMonitor monitor, int initialDeviceCount)
        {
            // With no devices expected, the monitor finishes at once and is not stored, so
            // StepProgressMonitor never touches it.
            if (initialDeviceCount == 0 && monitor != null)
            {
                monitor.Done();
                return;
            }

            //The initial device count is not the complete step count because some devices are not valid to our business logic
            //We need to multiply the count by the probable discovery time of one device to reach a good approximation of the timeout
            if (monitor != null)
            {
                _initializeProgressMonitor = monitor;
                // The timeout is 2000 ms per expected device, so 3 devices give 6000 ms.
                // ProgressFinished is passed for both callback parameters, so the reference is
                // dropped whichever way the monitor ends.
                _initializeProgressMonitor.SetStepCount(initialDeviceCount,
                    DeviceIninitializingTimeoutPerDevice * initialDeviceCount,
                    ProgressFinished, ProgressFinished);
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs args)
        {
            Dispose();
        }

        public static void StopAllMeasurements(StateExitCode exitCode, Action doneCallback)
        {
            // Stop requests go out synchronously to busy slots, then a background thread polls
            // every 500 ms until no connected slot is busy and calls doneCallback on that thread.
            // Slots of disconnected devices are not waited for.
            foreach (BatterySlot slot in ConnectedBatterySlots)
                if (slot.IsBusy)
                    slot.StopAnalysis(exitCode);

            Utils.StartGlobalThread(() =>
            {
                while (ConnectedBatterySlots.Any(slot => slot.IsBusy))
                    Thread.Sleep(500);
                doneCallback?.Invoke();
            }, "Stop all measurements", true, ApartmentState.MTA);
        }

        public static void SaveAllMeasurements(Action doneCallback)
        {
            // Saves every busy slot, including those on disconnected devices. It then waits on a
            // background thread, polling every 500 ms, until no connected slot is both busy and
            // without its latest state saved.
            foreach (BatterySlot slot in ActiveBatterySlots)
                slot.SaveAnalysisFromExit();

            Utils.StartGlobalThread(() =>
            {
                while (ConnectedBatterySlots.Any(slot => !slot.LastestStateSaved && slot.IsBusy))
                    Thread.Sleep(500);
                doneCallback?.Invoke();
            }, "Save all measurements", true, ApartmentState.MTA);
        }

        public static void Dispose()
        {
            // Reset pairs with the Set in Initialize, and when it yields false nothing is
            // disposed.
            if (!_initialized.Reset())
                return;

            // Entries stay in both dictionaries after their wrappers are disposed.
            DisposeAllDevices(_connectedDevices);
            DisposeAllDevices(_disconnectedDevices);
        }

        private static void DisposeAllDevices(ConcurrentDictionary<string, AManagedMeasurementDevice> dict)
        {
            foreach (var device in dict.Values)
            {
                device.Dispose();
            }
        }

        public static IMeasurementDevice[] ConnectedDevices
        {
            get
            {
                // Returns a snapshot, so later connects or disconnects do not change an array
                // already handed out.
                IMeasurementDevice[] devices = _connectedDevices.Values.ToArray();
                return devices;
            }
        }

        public static IBatterySlot[] ConnectedBatterySlots
        {
            get { return _connectedDevices.Values.SelectMany(dev => dev.BatterySlots).ToArray(); }
        }

        public static IBatterySlot[] ActiveBatterySlots
        {
            get
            {
                // Includes disconnected wrappers, so busy slots on unplugged hardware are still
                // listed.
                return _connectedDevices.Values.Concat(_disconnectedDevices.Values)
                    .SelectMany(dev => dev.BatterySlots).Where(slot => slot.IsBusy).ToArray();
            }
        }

        public static void ResetDevices()
        {
            foreach (var conDevice in _connectedDevices.Values)
            {
                conDevice.ResetDevices();
            }
        }

        #endregion

        #region Event Handlers

        private static void MeasurmentDeviceConnected(IDevice device)
        {
            try
            {
                // Devices in bootloader mode are ignored here and in the disconnect handler.
                if (device.IsBootloader)
                {
                    return;
                }

                //Check if the device is blocked
                var warning = BlockedDeviceManager.IsDeviceValid(device.DeviceInfo.SerialString);
                // A non-empty string is the reason the device is blocked; its channels blink red
                // and it is never added, so no slots appear for it.
                if (!string.IsNullOrWhiteSpace(warning))
                {
                    foreach (var meachan in device.MeasurmentChannels)
                    {
                        meachan.SetLedState(LedState.BlinkFast, LedColor.Red);
                    }

                    Logger.Error(Source.DeviceManager,
                        "Device is blocked: " + device.UniqueIdentifier + " (" + warning + ")");
                    UserInteractions.TrySendMessage(MessageType.Error, "Device: " + device.LicenseSerial +
                                                                       "\r\n\r\nIs blocked due to the following reason: " +
                                                                       warning,
                        "Device Blocked", true);

                    return;
                }

                AManagedMeasurementDevice dev;
                // A wrapper kept from an earlier disconnect is reused. Otherwise a new
                // SingleMeasurementDevice is made only for devices that can both charge and
                // discharge, and any other device ends in InvalidDeviceException.
                if (!_disconnectedDevices.TryRemove(device.UniqueIdentifier, out dev))
                {
                    if (device.CanCharge && device.CanDischarge)
                        dev = new SingleMeasurementDevice(device);
                }

                if (dev == null)
                    throw new InvalidDeviceException(device);

                // TryAdd fails when the identifier is already connected; the new wrapper is then
                // disposed and the catch below logs the exception.
                if (!_connectedDevices.TryAdd(device.UniqueIdentifier, dev))
                {
                    dev.Dispose();
                    throw new InvalidDeviceException(device.UniqueIdentifier, true);
                }

                // Hooking follows the insert and precedes the event, so subscribers receive a
                // hooked wrapper.
                dev.HookDevice(device);
                NotifyDeviceConnected(dev);
                UpdateShowDemoDevices(dev);
                StepProgressMonitor(device);
            }
            catch (Exception ex)
            {
                // Every failure, including the InvalidDeviceException cases, is only logged
                // against the device and does not propagate to DeviceManager.
                device.Log(Source.DeviceManager, ex, "MeasurementSlotManager.MeasurmentDeviceConnected");
            }
        }

        private static void NotifyDeviceConnected(AManagedMeasurementDevice device)
        {
            if (DeviceConnected != null)
                DeviceConnected(device);
        }

        private static void UpdateShowDemoDevices(AManagedMeasurementDevice device)
        {
            //When a real device gets plugged in, we hide the demo devices
            if (!device.IsDemoDevice && DeviceManager.DemoDeviceConnected)
                DeviceManager.DisconnectDemoDevices();
        }

        /// <summary>
        /// Blocked and unsupported devices return or throw earlier, so only accepted devices
        /// advance the progress.
        /// </summary>
        private static void StepProgressMonitor(IDevice device)
        {
            //Step the progress monitor if there is one
            _initializeProgressMonitor?.Step(device.UniqueIdentifier, -1);
        }

        private static void MeasurmentDeviceDisconnected(IDevice dev)
        {
            try
            {
                if (dev.IsBootloader)
                {
                    //device in bootloader not valid
                    return;
                }

                AManagedMeasurementDevice removedDevice = null;
                // A disconnect for an identifier that is not connected throws, and the catch logs
                // it without raising DeviceDisconnected.
                if (_connectedDevices.TryRemove(dev.UniqueIdentifier, out removedDevice))
                {
                    // If the identifier is already in _disconnectedDevices, the exception is
                    // logged and DeviceDisconnected is not raised.
                    if (!_disconnectedDevices.TryAdd(dev.UniqueIdentifier, removedDevice))
                        throw new InvalidDeviceException(dev.UniqueIdentifier, true);
                }
                else
                {
                    throw new InvalidDeviceException(dev.UniqueIdentifier, false);
                }

                if (DeviceDisconnected != null)
                    DeviceDisconnected(removedDevice);
            }
            catch (Exception ex)
            {
                dev.Log(Source.DeviceManager, ex, "MeasurementSlotManager.MeasurmentDeviceDisconnected");
            }
        }

        private static void ProgressFinished()
        {
            // Dropping the reference stops later device connects from stepping the monitor.
            _initializeProgressMonitor = null;
        }

        #endregion
    }
}
