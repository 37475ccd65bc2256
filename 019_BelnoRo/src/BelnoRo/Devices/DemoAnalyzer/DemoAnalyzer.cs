/*
 * Simulated measurement device that needs no hardware: it owns a fixed array of DemoChannel
 * objects, reports fixed ratings, versions and license, and accepts every Connect at once.
 * Disconnect, DriverReset and Dispose fan out to each channel, which ends or resets that channel's
 * generation loop. Raw sample dumps, tester and inverter updates do nothing. Capability flags
 * advertise charging, charge current measurement and discharging, while BMS access, reconnecting
 * and configurable load are off.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Performance;
using BelnoRo.Devices.DemoAnalyzer.Channels;

namespace BelnoRo.Devices.DemoAnalyzer
{
    public class DemoAnalyzer : MeasurementDevice
    {
        /// <summary>
        /// Sizes _channels, so the device has a single channel with ID 0.
        /// </summary>
        private const int MaxChannels = 1;

        internal const int ProductID = 0;
        internal const int VendorID = 0;
        internal const string DeviceTypeString = "DemoAnalyzer";
        internal const string DeviceScannedTypeString = "Demo";

        /// <summary>
        /// Values passed to DeviceRatings in HighestDeviceRatings; DischargeCurrentPeak is also the
        /// limit DemoChannel clamps discharge current requests to.
        /// </summary>
        internal const int MaximumChargeCurrent = 4;
        internal const double MinimumCurrent = 0.25;
        internal const int MaximumPowerPeak = 700;
        internal const int MinimumVoltage = 17;
        internal const int MaximumVoltage = 58;
        internal const int ContinuesDischargeCurrent = 14;
        internal const int DischargeCurrentPeak = 22;
        internal const int MaximumPower = 550;

        public override string DeviceTypeName
        {
            get
            {
                return DeviceTypeString;
            }
        }

        private readonly System.Version _bootloaderVersion = new System.Version(1, 0);   
        private readonly System.Version _hardwareRevision = new System.Version(1, 0);    
        private readonly System.Version _firmwareVersion = new System.Version(1, 0);   
        private readonly System.Version _inverterVersion = new System.Version(1, 0);

        private readonly DemoChannel[] _channels = new DemoChannel[MaxChannels];

        public DemoAnalyzer(BelnoRo.Core.Devices.DeviceInfo deviceInfo)
            :base(deviceInfo, 0.0)
        {
            // Channels exist as soon as the device is built, but each thread starts only when that
            // channel is initialized with a handler.
            CreateChannels();
        }

        private void CreateChannels()
        {
            for (int c = 0; c < _channels.Length; c++)
            {
                _channels[c] = new DemoChannel(c, this);
            }
        }

        public override void Connect(string devicePath, Action<MeasurementDevice, AuthenticationResult> conncted)
        {
            // No connection is made; the device info takes the path, and the callback runs
            // synchronously with Successful before Connect returns.
            _deviceInfo.Reset(devicePath);
            conncted(this, AuthenticationResult.Successful);
        }

        protected override void Disconnect(string source)
        {
            // Only the channels' generation loops end; their state and generators are left as they
            // are.
            foreach (DemoChannel channel in _channels)
            {
                channel.Disconnected(source);
            }
        }

        protected override void DriverReset(bool hardwareReset)
        {
            // hardwareReset makes no difference; each channel returns to Idle with default
            // parameters and loses any running generator.
            foreach (DemoChannel channel in _channels)
            {
                channel.Reset();
            }
        }

        protected override void SetSimulationMode(bool enabled)
        {
            // Not needed
        }

        public override AdcChannel[] Channels
        {
            get 
            { 
                // No ADC channels; a new empty array is returned on each read.
                return new AdcChannel[0];
            }
        }

        public override void StartRawSampleDump(AdcChannel adcChannel, AdcChannel channelA, string filePath, Func<List<ushort[]>, bool> dataCallback)
        {
        }

        public override void StoreRawLabel(bool valueItem, string label)
        {
        }

        public override void StopRawSampleDump()
        {
        }

        protected override void DoUpdateTester()
        {
        }

        protected override void DoUpdateInverter()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing each channel ends its generation loop.
                foreach (DemoChannel channel in _channels)
                {
                    channel.Dispose();
                }
            }
        }

        public override DeviceVersion DeviceVersion
        {
            get
            {
                // A new object on each read, built from fixed 1.0 versions; ToString(2) turns the
                // hardware revision into "v1.0".
                return new DeviceVersion(_bootloaderVersion, _firmwareVersion, 0xDEADBEEF, 1, "DEMO", "v" + _hardwareRevision.ToString(2), _inverterVersion, 0xF33DF00D);
            }
        }

        public override DeviceRatings DeviceRatings
        {
            get
            {
                // Reports the same ratings the driver registers, built fresh on each read.
                return HighestDeviceRatings;
            }
        }

        internal static DeviceRatings HighestDeviceRatings
        {
            get
            {
                return new DeviceRatings(MaximumPower, MaximumPowerPeak, MaximumVoltage, MinimumVoltage, MaximumChargeCurrent, MinimumCurrent, ContinuesDischargeCurrent, DischargeCurrentPeak, 1, 1);
            }
        }

        public override DeviceLicense License
        {
            get
            {
                // Built on every read from the ASCII bytes of a fixed label and the current
                // ratings.
                return new DeviceLicense(Encoding.ASCII.GetBytes("DemoDevice (Pro)"), true, false, SpecialFeatures.None, DeviceRatings);
            }
        }

        public override IDischargerStatus LastInverterStatus
        {
            get { return null; }
        }
 
        public override string ScannedSerial
        {
            get
            {
                // Both serial properties return the same fixed text.
                return DeviceScannedTypeString;
            }
        }

        public override string LicenseSerial
        {
            get
            {
                return DeviceScannedTypeString;
            }
        }

        /// <summary>
        /// Nothing in this class updates these statistics objects.
        /// </summary>
        public override TransactionManagerStatistics<Core.Devices.Inverters.BaseInverterTransaction> LastInverterCommStatistics { get; } = new TransactionManagerStatistics<BaseInverterTransaction>();

        public override StreamStatisticsManager LocalUsbStatistics { get; } = new StreamStatisticsManager();

        public override DeviceValidity DeviceAuthentication
        {
            get { return DeviceValidity.BasicDevice; }
        }

        public override IMeasurementChannel[] MeasurmentChannels
        {
            get 
            {
                // Returns the internal array itself, not a copy; DemoChannel.IsDischargerAvailable
                // scans it.
                return _channels;
            }
        }

        public override double BoardTemperatureNoDischarge
        {
            // A fixed board temperature.
            get { return 20; }
        }

        public override bool IsDemoDevice
        {
            get
            {
                return true;
            }
        }

        public override bool CanCharge
        {
            get
            {
                return true;
            }
        }

        public override bool CanMeasureChargeCurrent
        {
            get
            {
                return true;
            }
        }

        public override bool CanDischarge
        {
            get
            {
                return true;
            }
        }

        public override bool IsConfigurableLoad
        {
            get
            {
                return false;
            }
        }

        public override bool CanAccessBMS
        {
            get
            {
                return false;
            }
        }

        public override bool DoesAutonomeStatusUpdate
        {
            get
            {
                return false;
            }
        }

        public override bool IsBootloader
        {
            get
            {
                return false;
            }
        }

        protected override bool CanReconnect
        {
            get
            {
                return false;
            }
        }

        public override ICalibrationData CalibrationData
        {
            get
            {
                // A new calibration object on each read.
                return new CalibrationData();
            }
        }
    }
}
