using System.Collections.Generic;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Measurements;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class DeviceManagerTests
    {
        /// <summary>
        /// Started as MainForm and MeasurementSlotManager start it, on a machine with no tester: the
        /// USB enumeration runs through the Windows stand-in and finds nothing.
        /// </summary>
        [Fact]
        public void StartedAsTheProgramStartsItFindsNoUsbDeviceAndReportsNoError()
        {
            var errors = new List<string>();
            var connected = new List<IDevice>();
            UserInteractions.GlobalMessages += (type, message, title, footer) => { if (type == MessageType.Error) errors.Add(message); };
            using (var form = new Form())
            {
                DeviceManager.OverrideMessageCatcher = parser => parser.RegisterHandle(form.Handle);

                var count = DeviceManager.Initialize(false, connected.Add, device => { }, false);
                DeviceManager.StartInitialize();

                Assert.Equal(0, count);
                Assert.Empty(connected);
                Assert.Empty(DeviceManager.GetConnectedDevices());
                Assert.Empty(errors);
            }
        }
    }
}
