using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Performance;

namespace BelnoRo.Tests.Logic
{
    /// <summary>
    /// A test-played analyzer with one charge/discharge channel and a 48 V battery on it.
    /// </summary>
    internal class PlayedAnalyzer : MeasurementDevice
    {
        private static readonly DeviceRatings Ratings = new DeviceRatings(2000, 3000, 80, 10, 20, 0.5, 40, 60, 1, 1);

        internal PlayedAnalyzer(string serial)
            : base(new DeviceInfo(new DriverInfo(0x1209, 0x0001, "Played", "PlayedAnalyzer", ConnectionType.USB, typeof(PlayedAnalyzer), Guid.Empty, "1", Ratings), serial, false), 0)
        {
            Channel = new PlayedChannel(this);
        }

        internal PlayedChannel Channel { get; }

        public override IMeasurementChannel[] MeasurmentChannels => new IMeasurementChannel[] { Channel };
        public override DeviceVersion DeviceVersion { get; } = new DeviceVersion(new Version(1, 0), new Version(1, 0), 1, 0, "", "A", new Version(1, 0), 1);
        public override DeviceValidity DeviceAuthentication => DeviceValidity.ProfessionalDevice;
        public override DeviceRatings DeviceRatings => Ratings;
        public override DeviceLicense License { get; } = new DeviceLicense(new byte[] { 0x50 }, true, false, SpecialFeatures.None, Ratings);
        public override ICalibrationData CalibrationData => null;
        public override string ScannedSerial => DeviceInfo.SerialString;
        public override string LicenseSerial => DeviceInfo.SerialString;
        public override string DeviceTypeName => "Played analyzer";
        public override double BoardTemperatureNoDischarge => 25;
        public override bool IsDemoDevice => false;
        public override bool CanCharge => true;
        public override bool CanMeasureChargeCurrent => true;
        public override bool CanDischarge => true;
        public override bool IsConfigurableLoad => false;
        public override bool CanAccessBMS => false;
        public override bool DoesAutonomeStatusUpdate => true;
        public override bool IsBootloader => false;
        public override AdcChannel[] Channels => new AdcChannel[0];
        protected override bool CanReconnect => false;
        public override void Connect(string devicePath, Action<MeasurementDevice, AuthenticationResult> connected) { }
        protected override void Disconnect(string source) { }
        protected override void DriverReset(bool hardwareReset) => Channel.Stop();
        protected override void SetSimulationMode(bool enabled) { }
        protected override void DoUpdateTester() { }
        protected override void DoUpdateInverter() { }
        protected override void Dispose(bool disposing) { }
        public override void StartRawSampleDump(AdcChannel channelA, AdcChannel channelB, string filePath = null, Func<List<ushort[]>, bool> dataCallback = null) { }
        public override void StoreRawLabel(bool valueItem, string label) { }
        public override void StopRawSampleDump() { }
    }

    /// <summary>
    /// The channel of the played analyzer: it does what the slot asks (charge, discharge at a
    /// current) and, on each Step, reports what a battery would: it loses 4 V per Ah drawn and
    /// shows 0.2 ohm under load; on the charger it gains 0.05 V a step up to 54 V, where the
    /// charge current drops.
    /// </summary>
    internal class PlayedChannel : MeasurementChannel, ICombinedChannel
    {
        private readonly Queue<Action> _events = new Queue<Action>();
        private IMeasurementHandler _handler;
        private ulong _timeMs;

        internal PlayedChannel(MeasurementDevice device) : base(0, device)
        {
        }

        internal const double Resistance = 0.2;

        internal double Voltage { get; set; } = 48;
        internal double Current { get; private set; }
        internal double Capacity { get; private set; }

        /// <summary>
        /// Plays stepMs of time: the replies the slot waits for, one sample, and the tick.
        /// </summary>
        internal void Step(int stepMs)
        {
            while (_events.Count > 0)
                _events.Dequeue()();
            _timeMs += (ulong)stepMs;

            if (IsDischarging)
            {
                Capacity += Current * stepMs / 3600000.0;
                Voltage -= Current * stepMs / 3600000.0 * 4;
                var data = ObjectPool.New<DischargerData>();
                data.TimeMS = _timeMs;
                data.VBatLoad = Voltage - Current * Resistance;
                data.VBatUnLoad = Voltage;
                data.DischargeCurrent = Current;
                data.Capacity_Ah = Capacity;
                _handler.DischargeEvent(DischargeEvents.DischargeData, new DischargeDataEventArgs(data));
            }
            else if (IsCharging)
            {
                Voltage = Math.Min(Voltage + 0.05, 54);
                var data = ObjectPool.New<ChargerData>();
                data.TimeMS = _timeMs;
                data.VBat = Voltage;
                data.ChargeCurrent = Voltage < 54 ? 5 : 0.05;
                _handler.ChargeEvent(ChargeEvents.ChargeData, new ChargeDataEventArgs(data));
            }
            else
            {
                var data = ObjectPool.New<IdleData>();
                data.TimeMS = _timeMs;
                data.VBat = Voltage;
                _handler.IdleEvent(IdleEvents.IdleData, new IdleDataEventArgs(data));
            }

            _handler.Tick(stepMs);
        }

        public override void Initialize(IMeasurementHandler channelHandler) => _handler = channelHandler;
        public override bool IsBusy => IsCharging || IsDischarging;
        public override void SetLedState(LedState state, LedColor color) { }
        public override void Stop()
        {
            IsCharging = IsDischarging = false;
        }

        public override IChannelData AnalogDataValues => null;
        public override TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => null;
        public override void Disconnected(string source) { }
        public override void NotifyConnected() { }
        public override void NotifyDisconnected() { }
        public override void NotifyReconnected() { }
        public override void NotifyConnectionFailed(string errorMessage) { }
        protected override void Dispose(bool disposing) { }

        public bool StartCharging(double adapterOutputVoltage, bool enableChargeCurrentRouting, bool enableChargeSignalRouting, bool sendChargeData = true)
        {
            IsCharging = true;
            _events.Enqueue(() => _handler.ChargeEvent(ChargeEvents.StartSuccess, EventArgs.Empty));
            return true;
        }

        public bool StopCharging()
        {
            IsCharging = false;
            return true;
        }

        public bool PrepareDischarging(DischargeOptions options)
        {
            IsDischarging = true;
            Capacity = 0;
            _events.Enqueue(() => _handler.DischargeEvent(DischargeEvents.PrepareReady, EventArgs.Empty));
            return true;
        }

        public bool SetDischargeCurrent(double current)
        {
            Current = current;
            _events.Enqueue(() => _handler.DischargeEvent(DischargeEvents.CurrentApplied, EventArgs.Empty));
            return true;
        }

        public bool StopDischarge()
        {
            IsDischarging = false;
            Current = 0;
            return true;
        }

        public IDevice ChargeDevice => Parent;
        public IDevice DischargeDevice => Parent;
        public bool IsChargerPresent => true;
        public bool IsCharging { get; private set; }
        public bool IsChargerAvailable => !IsCharging;
        public bool CanRouteChargeCurrent => false;
        public double DataPointRateHz => 1;
        public DischargerVersion DischargerVersion => DischargerVersion.V4;
        public bool IsDischarging { get; private set; }
        public bool IsDischargerAvailable => !IsDischarging;
    }
}
