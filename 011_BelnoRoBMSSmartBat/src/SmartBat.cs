/*
 * Reads a battery's registers over the BMS channel one register at a time and hands the collected
 * values to a caller-supplied callback. A public read entry point picks a read mode, and
 * ReadBMSRegs then resets the position and retry state and starts PollNext. PollNext issues one
 * asynchronous read, and ReceivedBytes validates the answer, stores it, and either polls the next
 * register, retries, or gives up. The pending callback sits in one atomic slot, so only one read
 * sequence can be in flight per instance. Tracking reads can also be turned into dynamic data
 * samples for IDynamicDataProvider consumers.
 */
namespace BelnoRo.BMS.SmartBat
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BelnoRo.BMS.SmartBat.Callbacks;
    using BelnoRo.Core;
    using BelnoRo.Core.Atomics;
    using BelnoRo.Core.Checksums;
    using BelnoRo.Core.Data;
    using BelnoRo.Core.Data.Dynamics;
    using BelnoRo.Core.Devices;
    using BelnoRo.Core.Devices.Channels.BMS;
    using BelnoRo.Core.GUI.Extensions;
    using BelnoRo.Core.Logging;
    using BelnoRo.Core.Plugins;
    using BelnoRo.Core.UISupport;

    public class SmartBat : BMSPlugin, IDynamicDataProvider
    {
        /// <summary>
        /// Caps the retry counter that ReceivedBytes increments before each further poll; once it
        /// reaches this value the read sequence is abandoned through TimeoutReached.
        /// </summary>
        private const int MaximumRetryCounter = 3;

        /// <summary>
        /// Shared by every read request and by CommunicationMode, so changing it changes both the
        /// bus target and the reported mode.
        /// </summary>
        internal static readonly BMSChannelConfiguration BmsChannelConfiguration = new BMSChannelConfiguration
                                                                                       {
                                                                                           Address = 0x0B,
                                                                                           Mode = BMSModeRegister.I2CUseRestart
                                                                                       };

        internal static ChecksumCRC8 CRC = new ChecksumCRC8();

        /// <summary>
        /// Register table walked in order by _regIdx; each entry gives the register, the byte count
        /// to request and the read modes that include it. PollNext skips entries whose Mode lacks
        /// the current mode flag, so the same table serves identification, tracking and full reads.
        /// With 33 entries the byte index cannot overflow.
        /// </summary>
        private static readonly RegDefinition[] RegList =
            {
                new RegDefinition(0x1A, 0x03, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x16, 0x03, ReadMode.All | ReadMode.Tracking | ReadMode.BatteryIdentification),
                new RegDefinition(0x0A, 0x03, ReadMode.All | ReadMode.Tracking),
                new RegDefinition(0x00, 0x03, ReadMode.All),
                new RegDefinition(0x01, 0x03, ReadMode.All),
                new RegDefinition(0x02, 0x03, ReadMode.All),
                new RegDefinition(0x03, 0x03, ReadMode.All | ReadMode.Tracking),
                new RegDefinition(0x04, 0x03, ReadMode.None),
                new RegDefinition(0x05, 0x03, ReadMode.All),
                new RegDefinition(0x06, 0x03, ReadMode.All),
                new RegDefinition(0x07, 0x03, ReadMode.All),
                new RegDefinition(0x08, 0x03, ReadMode.All | ReadMode.Tracking),
                new RegDefinition(0x09, 0x03, ReadMode.All | ReadMode.Tracking),
                new RegDefinition(0x0B, 0x03, ReadMode.All),
                new RegDefinition(0x0C, 0x03, ReadMode.All),
                new RegDefinition(0x0D, 0x03, ReadMode.All),
                new RegDefinition(0x0E, 0x03, ReadMode.All),
                new RegDefinition(0x0F, 0x03, ReadMode.All | ReadMode.Tracking),
                new RegDefinition(0x10, 0x03, ReadMode.All),
                new RegDefinition(0x11, 0x03, ReadMode.All),
                new RegDefinition(0x12, 0x03, ReadMode.All),
                new RegDefinition(0x13, 0x03, ReadMode.All),
                new RegDefinition(0x14, 0x03, ReadMode.All),
                new RegDefinition(0x15, 0x03, ReadMode.All),
                new RegDefinition(0x17, 0x03, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x18, 0x03, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x19, 0x03, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x1B, 0x03, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x1C, 0x03, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x20, 0x21, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x21, 0x21, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x22, 0x21, ReadMode.All | ReadMode.BatteryIdentification),
                new RegDefinition(0x23, 0x21, ReadMode.All | ReadMode.BatteryIdentification)
            };

        #region Constructors and Destructors
        /// <summary>
        /// Passes the EBMSChip names to the base as the selectable chip modes, then builds the
        /// dynamic data descriptions once; a second call would fail, because Dictionary.Add rejects
        /// duplicate keys.
        /// </summary>
        public SmartBat()
            : base("Smart Battery System 1.1 Support", Utils.GetAssemblyGuid(), "Support interface to the SmartBattery System", "Northwind Instruments", Utils.GetAssemblyVersion(), Enum.GetNames(typeof(EBMSChip)))
        {
            CreateDynamicDataDescription();
        }

        /// <summary>
        /// Dispose(false) returns at once, so finalization releases nothing.
        /// </summary>
        ~SmartBat()
        {
            this.Dispose(false);
        }
        #endregion

        #region Fields
        private SmartBatSettings _settings = new SmartBatSettings();

        /// <summary>
        /// Stays true once ValidateChecksum has seen a register set that supports PEC, so later
        /// sets created by ReadBMSRegs keep being checked even before they report PEC themselves.
        /// </summary>
        private bool _supportsPEC = false;

        private EBMSChip _currentBMSChip;

        /// <summary>
        /// Replaced at the start of every read; a tracking read copies version and scale values
        /// from the set held here before replacing it.
        /// </summary>
        private SmartBatRegSet _regset = null;

        private ReadMode _readmode = ReadMode.All;

        private readonly AtomicObject<ReadModeCallback> _readModeCallback = new AtomicObject<ReadModeCallback>();

        private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

        /// <summary>
        /// Index into RegList of the register currently being read; ReceivedBytes uses it to ignore
        /// replies for other registers.
        /// </summary>
        private byte _regIdx = 0;

        private volatile int _retryCounter = 0;
        #endregion

        #region Public Methods and Operators
        public override string GetSettingsXML()
        {
            return this._settings.GetXML();
        }

        /// <summary>
        /// An unparsable settings string leaves the current settings untouched and reports false.
        /// </summary>
        public override bool ParseSettingsXML(string settings)
        {
            SmartBatSettings result = SmartBatSettings.ParseXML(settings);
            if (result == null)
            {
                return false;
            }

            this._settings = result;
            return true;
        }
        #endregion

        private enum DynamicIdentifier
        {
            Voltage = 0,
            Current = 1,
            Temperature = 2,
            Remaining = 3,
            StateOfCharge = 4
        }

        private struct RegDefinition
        {
            public RegDefinition(byte reg, byte len, ReadMode mode)
            {
                Reg = reg;
                Len = len;
                Mode = mode;
            }

            public byte Reg { get; }

            public byte Len { get; }

            public ReadMode Mode { get; }
        }

        [Serializable]
        class InvalidCRCException : Exception
        {
            public InvalidCRCException(string message) : base(message)
            {
            }
        }

        #region Public Methods and Operators

        /// <summary>
        /// Drops any pending read callback without invoking it, so replies still arriving for the
        /// old sequence find nothing to complete.
        /// </summary>
        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            this._readModeCallback.Reset();

            return false;
        }

        public override BMSChannelConfiguration ChannelConfiguration
        {
            get
            {
                return BmsChannelConfiguration;
            }
        }

        /// <summary>
        /// Enum.TryParse also accepts numeric strings; any text it cannot parse falls back to
        /// EBMSChip.SmartBat instead of failing.
        /// </summary>
        public override void UsingChipMode(string chip)
        {
            if (!Enum.TryParse<EBMSChip>(chip, out this._currentBMSChip))
            {
                this._currentBMSChip = EBMSChip.SmartBat;
            }
        }

        protected override bool _ReadBMS_BatIdRegs(BMSPlugin.SaveBMSIdentificationData callback)
        {
            ReadBmsBatIdCallback readBmsCallback = new ReadBmsBatIdCallback { Callback = callback };

            // The mode must be set before ReadBMSRegs, because both the register filter in
            // PollNext and the value carry-over in ReadBMSRegs read it.
            this._readmode = ReadMode.BatteryIdentification;
            return this.ReadBMSRegs(readBmsCallback);
        }

        protected override bool _ReadBMS_TrackingRegs(BMSPlugin.SaveBMSTrackingData callback)
        {
            ReadBmsTrackingCallback readBmsCallback = new ReadBmsTrackingCallback { Callback = callback };

            this._readmode = ReadMode.Tracking;
            return this.ReadBMSRegs(readBmsCallback);
        }

        protected override bool _ReadBMS(BMSPlugin.SaveBMSData callback)
        {
            ReadBmsDataCallback readBmsCallback = new ReadBmsDataCallback { Callback = callback };

            this._readmode = ReadMode.All;
            return this.ReadBMSRegs(readBmsCallback);
        }
        #endregion

        #region Methods
        bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return base.GetDynamicData(fromInterface, callback);
        }

        /// <summary>
        /// Starts a new read sequence: stores the callback, rewinds the index and retry count, and
        /// replaces the register set before the first poll.
        /// </summary>
        private bool ReadBMSRegs(ReadModeCallback readMode)
        {
            this._readModeCallback.Set(readMode);
            this._retryCounter = 0;
            this._regIdx = 0;

            SmartBatRegSet regSet = new SmartBatRegSet(this._currentBMSChip, this.Channel, this.DebugLogging);

            // A tracking read covers only part of the table, so version and scale values from the
            // previous set are carried over; without an earlier read they keep the new set's
            // defaults.
            if (this._readmode == ReadMode.Tracking && this._regset != null)
            {
                regSet.BMSVersion = this._regset.BMSVersion;
                regSet.VScale = this._regset.VScale;
                regSet.IpScale = this._regset.IpScale;
                regSet.SmartBatteryVersion = this._regset.SmartBatteryVersion;
            }

            this._regset = regSet;

            return this.PollNext(null);
        }

        /// <summary>
        /// Advances past registers not included in the current mode, then either completes the
        /// sequence or requests the next register with ReceivedBytes as the reply handler. For
        /// example, in Tracking mode starting at index 0, the 0x1A entry is skipped and 0x16 is
        /// requested first.
        /// </summary>
        internal bool PollNext(IBMSResponse resp)
        {
            if (this._readModeCallback == null)
            {
                return true;
            }

            while (this._regIdx < RegList.Length && !RegList[this._regIdx].Mode.HasFlag(this._readmode))
            {
                this._regIdx++;
            }

            // Reached when every remaining entry was filtered out, so the collected set is
            // delivered without another bus read.
            if (this._regIdx >= RegList.Length)
            {
                this.InvokeCallback(resp, this._regset);

                return true;
            }

            if (DebugLogging)
            {
                this.Channel.LogDebug(Source.BMSPlugin, "Calling I2C register (0x{0:X2}) : ", RegList[this._regIdx].Reg);
            }
            // A false return means the channel did not accept the request; no reply will follow,
            // and the pending callback stays stored until a reset or the next read.
            if (!this.Channel.BMSRead(
                    BmsChannelConfiguration,
                    RegList[this._regIdx].Reg,
                    RegList[this._regIdx].Len,
                    this.ReceivedBytes))
            {
                this.Channel.LogDebug(Source.BMSPlugin, "BMS: Can't read BMS");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Skips the check when neither the sticky flag nor the current set reports PEC, or when
        /// the response failed, so failed reads are judged elsewhere.
        /// </summary>
        private bool ValidateChecksum(IBMSResponse response)
        {
            if ((!this._supportsPEC && !this._regset.SupportsPEC) || !response.Success)
            {
                return true;
            }

            this._supportsPEC = true;
            byte[] crcInput;
            byte calculatedCRC;

            // With more than three data bytes the reply is treated as a block, and its first data
            // byte is the count: for Data[0] = 10, crcPos = 14, the CRC is computed over
            // BusData[0..13] and compared with BusData[14]. Shorter replies use the last bus byte
            // as the checksum.
            int crcPos = response.Data.Length > 0x03 ? 0x04 + response.Data[0] : response.BusData.Length - 1;

            crcInput = Enumerable.ToArray(response.BusData.Take(crcPos));

            calculatedCRC = CRC.CalculateStd(crcInput);

            // A reply too short to contain the expected checksum byte counts as invalid instead of
            // throwing an index error.
            if (response.BusData.Length <= crcPos || calculatedCRC != response.BusData[crcPos])
            {
                this.Channel.LogWarning(Source.BMSPlugin, $"Invalid checksum for data: {response}");
                return false;
            }

            return true;
        }

        private void ReceivedBytes(object sender, IBMSResponse response)
        {
            bool success;

            success = true;

            // Replies that arrive after the sequence has finished, or that belong to a different
            // register than the one expected, are dropped without counting as a retry.
            if (this._regIdx >= RegList.Length)
            {
                return;
            }

            if (response.Register != RegList[this._regIdx].Reg)
            {
                return;
            }

            try
            {
                // A checksum failure and a value the register set rejects are handled the same
                // way: the register is read again.
                if (ValidateChecksum(response) && this._regset.AddParameterValue(response.Register, response.Data))
                {
                    this._retryCounter = 0;
                }
                else
                {
                    success = false;
                }
            }
            catch (InvalidCRCException)
            {
                success = false;
            }

            // On success the index advances; if it has passed the last entry, the set is delivered
            // here, otherwise PollNext skips entries that do not match the mode.
            if (success && ++this._regIdx >= RegList.Length)
            {
                this.InvokeCallback(response, this._regset);

                return;
            }

            // The counter is also incremented after a success, because it was reset to 0 just
            // before. A success followed by two failures therefore ends at 3; on the very first
            // register, three failures are needed.
            if (++this._retryCounter < MaximumRetryCounter)
            {
                this.PollNext(response);
            }
            else
            {
                this.TimeoutReached(response);
            }
        }

        /// <summary>
        /// Hands null instead of a register set to the pending callback, which signals a failed
        /// read to the caller.
        /// </summary>
        private void TimeoutReached(IBMSResponse resp)
        {
            var readMode = this._readModeCallback.Reset();
            if (readMode != null)
            {
                readMode.DoCallback(resp, null);
            }

            this.Channel.LogDebug(Source.BMSPlugin, "Timeout reached while trying to process: {0}->{1}", this, readMode);
        }

        /// <summary>
        /// Taking the callback out of the atomic slot before calling it leaves the slot empty, so a
        /// later reply or timeout for the same sequence has nothing to invoke.
        /// </summary>
        private void InvokeCallback(IBMSResponse resp, SmartBatRegSet regset)
        {
            var readMode = this._readModeCallback.Reset();
            if (readMode != null)
            {
                readMode.DoCallback(resp, this._regset);
            }
        }

        #endregion

        #region Disposable Pattern

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only explicit disposal clears the pending callback; the finalizer path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            this._readModeCallback.Reset();
        }
        #endregion

        #region Public - BMSPlugin overrides
        /// <summary>
        /// Rebuilds values from a previously serialized register set; if deserialization fails, an
        /// empty dictionary is returned instead of an error.
        /// </summary>
        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            Dictionary<string, ValidatableValue> result = new Dictionary<string, ValidatableValue>();

            SmartBatRegSet regSet = new SmartBatRegSet(this._currentBMSChip, null, this.DebugLogging);

            if (!serializedData.Deserialize(out regSet)) return result;

            regSet.AddResultDataToDictionary(ref result, this._settings, displayMode);

            return result;
        }
        #endregion

        #region Public - BMSPlugin properties
        public override ISettingsUI SettingsUI
        {
            get
            {
                return new SettingsUI(Resource.nodeName, this._settings);
            }
        }

        public override int TrackingReadoutInterval
        {
            get
            {
                return 10000;
            }
        }

        public override BMSModeRegister CommunicationMode
        {
            get { return BmsChannelConfiguration.Mode; }
        }
        #endregion

        #region Public - IDynamicDataProvider properties

        public IDynamicDataDescription[] DataDescription
        {
            get
            {
                IDynamicDataDescription[] descriptions = _dynamicDataDescriptions.Values.ToArray();
                return descriptions;
            }
        }

        public DataSource DataSource
        {
            get
            {
                return DataSource.BMS;
            }
        }

        #endregion

        #region Private - IDynamicDataProvider Properties
        /// <summary>
        /// Returns true, if there are dynamic data descriptions
        /// </summary>
        private bool HasDynamicDataDescription
        {
            get
            {
                return _dynamicDataDescriptions.Count > 0;
            }
        }
        #endregion
         
        #region Private - Dynamic data creation
        /// <summary>
        /// Runs once from the constructor; Create depends on every identifier it uses having been
        /// registered here, or the dictionary lookup throws.
        /// </summary>
        private void CreateDynamicDataDescription()
        {
            Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
            Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
            Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");
            Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
            Add(DynamicIdentifier.StateOfCharge, DynamicDataTypes.Percentage, "BMS");

        }

        /// <summary>
        /// The x value of each sample is left for the consuming application to set, which is why
        /// every description is marked accordingly.
        /// </summary>
        private void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
        {
            var description = new DynamicDataDescription(type, yName);
            description.XMustBeSetByApplication = true;
            _dynamicDataDescriptions.Add(identifier, description);
        }
        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Starts the aquisition of dynamic data.
        /// </summary>
        /// <param name="fromInterface">The interface requestting dynamic data gets recieved to</param>
        /// <param name="callback">the dynamic data receiving callback</param>
        protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            DynamicDataCallback.Set(callback);
            return this._ReadBMS_TrackingRegs(callbackDynamicBMSTrackingData);
        }
        #endregion

        #region Private Methods - IDynamicDataProvider
        /// <summary>
        /// Holds the consumer callback for one request; InvokeAndClear empties it, so each request
        /// is answered at most once.
        /// </summary>
        private AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> DynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();

        /// <summary>
        /// Completion handler for the tracking read started by _GetDynamicData. It first forwards
        /// the data through the normal tracking path, then turns it into dynamic samples.
        /// </summary>
        private void callbackDynamicBMSTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
        {
            DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);

            if (DynamicDataCallback == null)
            {
                return;
            }

            // A null set comes from a timed-out read, and the consumer still gets an answer in the
            // form of an empty sample array.
            if (pluginData != null)
            {
                List<IDynamicData> list = new List<IDynamicData>
                                              {
                                                  Create(DynamicIdentifier.Voltage, pluginData.Voltage),
                                                  Create(DynamicIdentifier.Current, pluginData.Current),
                                                  Create(DynamicIdentifier.Temperature, pluginData.Temperature),
                                                  Create(DynamicIdentifier.Remaining, pluginData.RemainingCapacity),
                                              };
                DynamicDataCallback.InvokeAndClear(this, resp, list.ToArray());
                // The tracking data is released only after the samples have been built from it and
                // delivered.
                pluginData.Release();
            }
            else
            {
                DynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[0]);
            }
        }


        #endregion

        #region Private Methods - Dynamic data creation, IDynamicDataProvider

        /// <summary>
        /// Throws KeyNotFoundException if the identifier was never registered in
        /// CreateDynamicDataDescription.
        /// </summary>
        private IDynamicData Create(DynamicIdentifier identifier, double xValue)
        {
            return DynamicData.CreateFromOrigin(_dynamicDataDescriptions[identifier], xValue);
        }

        #endregion

        #region Methods
        public override string ToString()
        {
            return "SmartBattery BMS Reader";
        }
        #endregion
    }
}
