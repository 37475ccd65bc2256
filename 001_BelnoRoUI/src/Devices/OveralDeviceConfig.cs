using System.Linq;
using BelnoRo.Logic;

namespace BelnoRo.UI.Devices
{
    /// <summary>
    /// The one setup window over all connected devices (debug menu "all devices"); at most one is
    /// open at a time.
    /// </summary>
    internal static class OveralDeviceConfig
    {
        private static DeviceSetupForm _form;

        public static bool Displayed => _form != null;

        public static void CreateConfigWindow()
        {
            var devices = MeasurementSlotManager.ConnectedDevices.ToDictionary(d => d.UniqueIdentifier, d => (object)d);
            _form = new DeviceSetupForm(null, devices, new object[0]);
            _form.FormClosed += (sender, args) => _form = null;
            _form.UpdateConnectedDevices(devices);
            _form.Show();
        }
    }
}
