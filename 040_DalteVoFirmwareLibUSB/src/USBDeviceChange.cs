/*
 * Watches WMI for USB controller device instances being created, deleted or modified, polling once
 * a second, and turns matching changes into arrival and removal events. Watching starts in the
 * constructor, so handlers attached afterwards may miss early changes. Each event's Dependent
 * device path goes through the caller's validate function, and only accepted paths raise an event.
 * Dispose stops the watcher.
 */
using System;
using System.Management;
using System.Text.RegularExpressions;
using DalteVo.Firmware.LibUpdate;

namespace DalteVo.Firmware.LibUSB
{
    /// <summary>
    /// Use this class to detect arrival or removal of USB devices
    /// that are accepted by the given validation function
    /// </summary>
    public class USBDeviceChange : IDeviceChangeProvider, IDisposable
    {
        private const int VendorID = 0x88D;
        private const int ProductID = 0x105A;

        private readonly Func<string, bool> _validate;

        private ManagementEventWatcher _watch;

        /// <summary>
        /// Initializes a new class that will listen for change events.
        /// </summary>
        /// <param name="validate">Validation Function</param>
        public USBDeviceChange(Func<string, bool> validate)
        {
            _validate = validate;
            var q = new WqlEventQuery
            {
                EventClassName = "__InstanceOperationEvent",
                Condition = @"TargetInstance ISA 'Win32_USBControllerDevice'",
                WithinInterval = new TimeSpan(0, 0, 1)
            };
            _watch = new ManagementEventWatcher(q);
            _watch.EventArrived += watch_EventChanged;
            _watch.Start();
        }

        /// <summary>
        /// Sample validator: the path must contain uppercase VID_xxxx&amp;PID_xxxx with at least
        /// one character before and after it, and lowercase hex does not match, so it returns
        /// false. For example, ...VID_088D&amp;PID_105A... parses to 0x88D and 0x105A and passes.
        /// </summary>
        public static bool ZalbenoUsbValidator(string path)
        {
            var r = new Regex(@"^.+VID_(?<vid>[A-Z0-9]{4})&PID_(?<pid>[A-Z0-9]{4}).+$");
            var m = r.Match(path);
            // Groups.Count includes the whole match as group 0, so both named groups are present
            // only when it is at least 3.
            if (!m.Success || m.Groups.Count < 3) return false;
            var vid = int.Parse(m.Groups["vid"].Value, System.Globalization.NumberStyles.HexNumber);
            var pid = int.Parse(m.Groups["pid"].Value, System.Globalization.NumberStyles.HexNumber);
            return vid == VendorID && pid == ProductID;
        }

        public void Dispose()
        {
            _watch?.Stop();
            _watch = null;
            GC.SuppressFinalize(this);
        }

        private void watch_EventChanged(object sender, EventArrivedEventArgs e)
        {
            var isValid = false;

                var targetInstance = e.NewEvent.Properties["TargetInstance"].Value;

            if(targetInstance is ManagementBaseObject instance)
            {
                    var dependent = instance.Properties["Dependent"];
                isValid = _validate(dependent.Value.ToString());
            }

            if (!isValid) return;

            // Only a creation event counts as arrival; deletion and modification events both fall
            // through to OnDeviceRemoval.
            if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
                OnDeviceArrival?.Invoke(this, EventArgs.Empty);
            else
                OnDeviceRemoval?.Invoke(this, EventArgs.Empty);
        }

        #region IDeviceChangeProvider implementation

        public event EventHandler OnDeviceArrival;
        public event EventHandler OnDeviceRemoval;

        #endregion IDeviceChangeProvider implementation
    }
}
