// Stand-in for an analyzer with BMS access: 019's demo analyzer whose channels also have a BMS bus
// with a battery on it. No hardware is rebuilt; the charge and discharge simulation is the demo's.
using System;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// The demo analyzer with two DemoBmsChannel channels: on A the battery is on the BMS bus, on B
    /// it sits behind a cable adapter. As the analyzer's firmware does, it passes
    /// each BMS transfer of a channel's BMSCommunication to that channel's bus, whose answer goes back
    /// to the BMSCommunication as a report.
    /// </summary>
    public class DemoBmsAnalyzer : DemoAnalyzer.DemoAnalyzer, IBmsCommunication
    {
        internal const string TypeName = "DemoBmsAnalyzer";

        private readonly DemoBmsChannel[] _channels;

        public DemoBmsAnalyzer(DeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            _channels = new[] { new DemoBmsChannel(0, this, false), new DemoBmsChannel(1, this, true) };
        }

        public override string DeviceTypeName => TypeName;

        public override bool CanAccessBMS => true;

        public override IMeasurementChannel[] MeasurmentChannels => _channels;

        public string DeviceTypeString => DeviceTypeName;

        protected override void Disconnect(string source)
        {
            base.Disconnect(source);
            foreach (var channel in _channels)
            {
                channel.Disconnected(source);
            }
        }

        /// <summary>
        /// The channel stops its charge or discharge and starts again from the demo's parameters.
        /// </summary>
        protected override void DriverReset(bool hardwareReset)
        {
            base.DriverReset(hardwareReset);
            foreach (var channel in _channels)
            {
                channel.Stop();
                ((IDemoChannel)channel).SetUsedParameters(new DemoParameters());
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (var channel in _channels)
                {
                    channel.Dispose();
                }
            }
        }

        bool IBmsCommunication.BMSRead(Channel channel, BMSChannelConfiguration config, int register, int length) =>
            Transfer(channel, BMSAction.Read, config, register, null, length);

        bool IBmsCommunication.BMSWrite(Channel channel, BMSChannelConfiguration config, int register, byte[] data) =>
            Transfer(channel, BMSAction.Write, config, register, data, 0);

        bool IBmsCommunication.BMSWriteRead(Channel channel, BMSChannelConfiguration config, byte[] data, int readLength) =>
            Transfer(channel, BMSAction.WriteRead, config, 0, data, readLength);

        private bool Transfer(Channel channel, BMSAction action, BMSChannelConfiguration config, int register, byte[] data, int length)
        {
            var bmsChannel = _channels[(int)channel];
            return bmsChannel.Bus.Transfer(channel, action, config, register, data, length, bmsChannel.Communication.Response);
        }
    }
}
