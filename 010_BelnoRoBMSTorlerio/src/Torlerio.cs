namespace BelnoRo.BMS.Torlerio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core;
    using Core.Atomics;
    using Core.Data;
    using Core.Data.Dynamics;
    using Core.Devices;
    using Core.Devices.Channels.BMS;
    using Core.Plugins;
    using Core.UISupport;
    using RegisterSets;

    /// <summary>
    /// Reads the Torlerio BMS as Smart Battery words at 0x0B. Each read walks the registers of a new
    /// register set that take part in its read mode, one after the other, and hands the set on; the
    /// full read-out is kept as the set's Exporter XML.
    /// </summary>
    public class Torlerio : BMSPlugin, IDynamicDataProvider
    {
        internal const string Chip = "Torlerio";
        private const int MaximumRetryCount = 3;

        internal static readonly BMSChannelConfiguration BmsChannelConfiguration = new BMSChannelConfiguration
        {
            Address = 0x0B,
            Mode = BMSModeRegister.I2CUseRestart,
            SoftwareExtension = BMSExtensionMode.Sbs
        };

        /// <summary>
        /// The read in progress; Reset clears it, and a read that is no longer current reports
        /// nothing.
        /// </summary>
        private readonly AtomicObject<object> _read = new AtomicObject<object>();
        private readonly AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> _dynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();
        private TorlerioBmsSettings _settings = new TorlerioBmsSettings();

        public Torlerio()
            : base("Torlerio BMS Support", Utils.GetAssemblyGuid(), "Support interface to the Torlerio BMS", "BelnoRo", Utils.GetAssemblyVersion(), new[] { Chip })
        {
        }

        /// <summary>
        /// In the order of the values of a tracking read: voltage, current, temperature and
        /// remaining capacity.
        /// </summary>
        public IDynamicDataDescription[] DataDescription { get; } =
        {
            new DynamicDataDescription(DynamicDataTypes.Voltage, "BMS") { XMustBeSetByApplication = true },
            new DynamicDataDescription(DynamicDataTypes.Current, "BMS") { XMustBeSetByApplication = true },
            new DynamicDataDescription(DynamicDataTypes.Temperature, "BMS") { XMustBeSetByApplication = true },
            new DynamicDataDescription(DynamicDataTypes.Capacity, "BMS Remaining") { XMustBeSetByApplication = true }
        };

        public DataSource DataSource => DataSource.BMS;

        public override BMSChannelConfiguration ChannelConfiguration => BmsChannelConfiguration;

        public override BMSModeRegister CommunicationMode => BmsChannelConfiguration.Mode;

        public override int TrackingReadoutInterval => 10000;

        public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);

        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public override bool ParseSettingsXML(string settings)
        {
            // Unreadable settings leave the current ones in place.
            var parsed = TorlerioBmsSettings.ParseXML(settings);
            if (parsed == null)
                return false;
            _settings = parsed;
            return true;
        }

        /// <summary>
        /// The Torlerio BMS is the only chip of this plug-in.
        /// </summary>
        public override void UsingChipMode(string chip)
        {
        }

        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            _read.Reset();
            return false;
        }

        /// <summary>
        /// The BMS names no maker, device or design values; the identification carries its cycle
        /// count.
        /// </summary>
        protected override bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            return ReadRegisters(ReadMode.BatteryIdentification, (resp, set) => callback(SettingsGUID, resp, set == null ? null :
                new BMSIdentificationData(Chip, string.Empty, 0, DateTime.MinValue, string.Empty, 0, 0, true, set.CycleCount.Value, 0, 0)));
        }

        protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            return ReadRegisters(ReadMode.Tracking, (resp, set) => callback(SettingsGUID, resp, set == null ? null :
                new BMSTrackingData(DataDescription.Zip(new[] { set.Voltage.Value, set.Current.Value, set.Temperature.Value, set.RemainingCapacity.Value },
                    (description, value) => (IDynamicData)DynamicData.CreateFromOrigin(description, value)).ToList())
                {
                    Voltage = set.Voltage.Value,
                    Current = set.Current.Value,
                    Temperature = set.Temperature.Value,
                    RemainingCapacity = set.RemainingCapacity.Value
                }));
        }

        protected override bool _ReadBMS(SaveBMSData callback)
        {
            return ReadRegisters(ReadMode.All, (resp, set) => callback(SettingsGUID, resp, set == null ? null : Exporter.Serialize(set)));
        }

        /// <summary>
        /// The callback is stored before the read starts, so that a fast answer finds it.
        /// </summary>
        protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            _dynamicDataCallback.Set(callback);
            return _ReadBMS_TrackingRegs(CallbackDynamicBmsTrackingData);
        }

        /// <summary>
        /// Tracking listeners hear of every read first; the dynamic data request is answered once,
        /// with no values when the read failed.
        /// </summary>
        private void CallbackDynamicBmsTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData data)
        {
            DoBmsTrackingDataReceived(pluginGuid, resp, data);
            _dynamicDataCallback.InvokeAndClear(this, resp, data?.Data.ToArray() ?? new IDynamicData[0]);
            data?.Release();
        }

        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var result = new Dictionary<string, ValidatableValue>();
            var exporter = new Exporter(new TorlerioRegisterSet());
            exporter.Deserialize(serializedData);
            exporter.AddToDictionary(ref result, _settings, displayMode);
            return result;
        }

        /// <summary>
        /// Reads, one after the other, the registers of a new set that take part in every bit of the
        /// read mode and hands the set to done. A register that does not answer, or whose answer
        /// gives no value, is asked again, MaximumRetryCount times in all; after that an unanswered
        /// register ends the read with its response and no set, and a value that does not parse is
        /// left uncollected. False when the first read could not be started.
        /// </summary>
        private bool ReadRegisters(ReadMode mode, Action<IBMSResponse, TorlerioRegisterSet> done)
        {
            var set = new TorlerioRegisterSet();
            var registers = ReflectionUtils.GetRegisters(set).Where(r => (r.ReadMode & mode) == mode).ToArray();
            var read = new object();
            var index = 0;
            var tries = MaximumRetryCount;
            Action<object, IBMSResponse> received = null;
            Func<bool> next = () => Channel.BMSRead(BmsChannelConfiguration, (byte)registers[index].Register, registers[index].Length, received);
            Action<IBMSResponse, TorlerioRegisterSet> finish = (resp, result) =>
            {
                if (_read.CompareSet(null, read) == read)
                    done(resp, result);
            };
            received = (sender, response) =>
            {
                if (_read.Value != read)
                    return;
                if (response.Success && registers[index].TryParse(response.Data) || --tries <= 0)
                {
                    tries = MaximumRetryCount;
                    if (!response.Success)
                    {
                        finish(response, null);
                        return;
                    }
                    if (++index == registers.Length)
                    {
                        finish(response, set);
                        return;
                    }
                }
                if (!next())
                    finish(response, null);
            };
            _read.Set(read);
            return next();
        }
    }
}
