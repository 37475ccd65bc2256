// Stand-in for an analyzer channel with BMS access: 019's demo channel, whose charge and discharge
// simulation stays as it is, with a BMS bus (over Core's BMSCommunication) that reaches the battery's
// BMS chip and bootloader, directly or through a cable adapter. No hardware is rebuilt.
using System;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using BelnoRo.Devices.DemoAnalyzer.Channels;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// The demo channel with the battery's FENRETO chip and its bootloader on its BMS bus, or with
    /// a cable adapter on the bus and the battery behind it. The chip takes its readings from the
    /// simulation's data on the way to the slot.
    /// </summary>
    public class DemoBmsChannel : DemoChannel, IBMSChannel, IDemoChannel
    {
        private const int BmsRetryCount = 2;
        private const int BmsTimeoutMs = 500;

        public DemoBmsChannel(int id, DemoBmsAnalyzer device, bool behindCable)
            : base(id, device)
        {
            Communication = new BMSCommunication(BmsRetryCount, BmsTimeoutMs, device);
            if (behindCable)
            {
                Cable = new DemoCableAdapter();
                Bus.Attach(Cable);
                Bus.Attach(Cable.Behind(Battery, BatteryBootloader));
            }
            else
            {
                Bus.Attach(Battery);
                Bus.Attach(BatteryBootloader);
            }
        }

        public DemoBmsBus Bus { get; } = new DemoBmsBus();

        public DemoFenretoChip Battery { get; } = new DemoFenretoChip();

        public DemoBootloader BatteryBootloader { get; } = new DemoBootloader(DemoFenretoChip.VendorId, DemoFenretoChip.ProductId, 256, 8, 20, DemoFenretoChip.SerialNumber);

        /// <summary>
        /// The cable adapter between the bus and the battery, or null.
        /// </summary>
        public DemoCableAdapter Cable { get; }

        internal BMSCommunication Communication { get; }

        public override void Initialize(IMeasurementHandler channelHandler)
        {
            base.Initialize(new SimulationTap(channelHandler, Battery));
        }

        void IDemoChannel.SetUsedParameters(DemoParameters parameters)
        {
            Battery.UseParameters(parameters);
            SetUsedParameters(parameters);
        }

        public override TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => Communication.Statistics;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Communication.Dispose();
            }
            base.Dispose(disposing);
        }

        #region IBMSChannel

        public bool ClaimChannel(IBMSClient plugin) => Communication.ClaimChannel(ChannelID, plugin);

        public bool ReleaseChannel(IBMSClient plugin) => Communication.ReleaseChannel(ChannelID, plugin);

        /// <summary>
        /// The bus takes each transfer's configuration with the transfer.
        /// </summary>
        public bool BMSChannelReset(BMSChannelConfiguration config) => true;

        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) =>
            BMSRead(config, reg.Register, reg.Length, callback);

        public bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback) =>
            Communication.Read(ChannelID, config, regAddress, length, callback);

        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) =>
            BMSWrite(config, reg.Register, reg.RawWriteValue, callback);

        public bool BMSWrite(BMSChannelConfiguration config, byte regAddress, byte[] data, Action<object, IBMSResponse> callback) =>
            Communication.Write(ChannelID, config, regAddress, data, callback);

        public bool BMSWriteRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) =>
            BMSWriteRead(config, reg.Register, reg.RawWriteValue, reg.Length, callback);

        public bool BMSWriteRead(BMSChannelConfiguration config, byte regAddress, byte[] writedata, byte readlength, Action<object, IBMSResponse> callback) =>
            Communication.WriteRead(ChannelID, config, regAddress, writedata, readlength, callback);

        public IBMSChannel BaseChannel => this;

        public CommunicationProtocol Protocol => CommunicationProtocol.I2C;

        #endregion

        /// <summary>
        /// Hands every event of the simulation on to the slot's handler (and its variable store),
        /// and the voltage, current and charge of its data to the battery chip on the way.
        /// </summary>
        private class SimulationTap : IMeasurementHandler, IVariableStore
        {
            private readonly IMeasurementHandler _handler;
            private readonly IVariableStore _store;
            private readonly DemoFenretoChip _battery;

            internal SimulationTap(IMeasurementHandler handler, DemoFenretoChip battery)
            {
                _handler = handler;
                _store = handler as IVariableStore;
                _battery = battery;
            }

            public void Tick(int msPassed)
            {
                _battery.Elapsed(msPassed);
                _handler.Tick(msPassed);
            }

            public void IdleEvent(IdleEvents evt, EventArgs args)
            {
                if (args is IdleDataEventArgs idle)
                {
                    _battery.Measured(idle.Data.VBat, idle.Data.VBat, 0, 0);
                }
                _handler.IdleEvent(evt, args);
            }

            public void ChargeEvent(ChargeEvents evt, EventArgs args)
            {
                if (args is ChargeDataEventArgs charge)
                {
                    _battery.Measured(charge.Data.VBat, charge.Data.VBat, charge.Data.ChargeCurrent, charge.Data.Capacity_Ah);
                }
                _handler.ChargeEvent(evt, args);
            }

            public void DischargeEvent(DischargeEvents evt, EventArgs args)
            {
                if (args is DischargeDataEventArgs discharge)
                {
                    _battery.Measured(discharge.Data.VBatUnLoad, discharge.Data.VBatLoad, -discharge.Data.DischargeCurrent, discharge.Data.Capacity_Ah);
                }
                _handler.DischargeEvent(evt, args);
            }

            public void ButtonEvent(ChannelButtonEventArgs args) => _handler.ButtonEvent(args);

            public void BMSEvent(BMSEvents evt, EventArgs args) => _handler.BMSEvent(evt, args);

            public void LogMessage(MessageType type, string message) => _handler.LogMessage(type, message);

            public void ClearLogError() => _handler.ClearLogError();

            public bool DischargeStarted => _handler.DischargeStarted;

            public bool KeyExists(string key) => _store?.KeyExists(key) == true;

            public string GetValue(string key) => _store?.GetValue(key);

            public bool TryGetValue(string key, out string value)
            {
                value = null;
                return _store?.TryGetValue(key, out value) == true;
            }

            public bool SetValue(string key, string value) => _store?.SetValue(key, value) == true;

            public bool RemoveKey(string key) => _store?.RemoveKey(key) == true;
        }
    }
}
