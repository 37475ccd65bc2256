/*
 * Briletec plugin that reads a battery's registers over I2C at address 0x0B. Each read request
 * wraps the caller's delegate in a ReadModeCallback and stores it as the active read. It then
 * builds a fresh register set, either the tracking set or the full set, and starts a
 * RegisterWalker over it. When the walker finishes, BmsRegisterSetFinished stamps the stop time
 * and passes the response to that callback, with the filled set only on success, then clears the
 * active read. Settings are loaded from XML and also replace the shared CRC-8 polynomial; stored
 * results are rebuilt into readable pairs through Exporter.
 */
using System;
using System.Collections.Generic;
using BelnoRo.BMS.Briletec.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.UISupport;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;

// ReSharper disable PossibleNullReferenceException

namespace BelnoRo.BMS.Briletec
{
    public class Briletec : BmsDynamicDataProvider, IBMSPlugin
    {
        internal static readonly BMSChannelConfiguration BmsChannelConfiguration;

        /// <summary>
        /// Static, so it is shared by every instance; ParseSettingsXML replaces it, which means a
        /// settings change on one instance affects them all.
        /// </summary>
        internal static ChecksumCRC8 CRC = new ChecksumCRC8(ChecksumCRC8.PolynominalStandard);

        /// <summary>
        /// The active read, where null means none is running; Enumerate will not start a walk while
        /// it is null, and _Reset clears it.
        /// </summary>
        private readonly AtomicObject<ReadModeCallback> _readMode = new AtomicObject<ReadModeCallback>();

        private EBMSChip _currentBmsChip;
        private RegisterSets.IRegisterSet _currentRegset;
        private Briletec_Settings _settings = new Briletec_Settings();

        /// <summary>
        /// Decides which register set ReadBmsRegs builds and which mode the walker runs in; each
        /// _ReadBMS entry writes it before calling ReadBmsRegs.
        /// </summary>
        private ReadMode _readmode = ReadMode.BatteryIdentification;
        private RegisterSets.BmsRegisterSet _regset;


        /// <summary>
        /// The supported chips are the names of the EBMSChip enum values.
        /// </summary>
        public Briletec()
            : base("Briletec BMS Support Plugin", Utils.GetAssemblyGuid(), "Support interface for the Briletec battery management system", "Contoso Devices", Utils.GetAssemblyVersion(), Enum.GetNames(typeof(EBMSChip)))
        {
        }


        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public override bool ParseSettingsXML(string settings)
        {
            Briletec_Settings data = Briletec_Settings.ParseXML(settings);
            // When parsing returns null, both the settings and the checksum stay as they were.
            if (data == null)
                return false;
            _settings = data;
            CRC = new ChecksumCRC8(_settings.ChecksumPolynomial);
            return true;
        }

        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            // With the active read cleared, a walk still in progress finds no callback when it
            // finishes and reports nothing.
            _readMode.Set(null);
            return false;
        }

        public override BMSChannelConfiguration ChannelConfiguration
        {
            get { return BmsChannelConfiguration; }
        }

        static Briletec()
        {
            // The channel configuration is shared and static: device address 0x0B, I2C with a
            // repeated start between write and read.
            BmsChannelConfiguration = new BMSChannelConfiguration
                                      {
                                          Address = 0x0B,
                                          Mode = BMSModeRegister.I2CUseRestart
                                      };
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive and also accepts numeric strings, so "1" parses to
        /// that underlying value even if it is not a defined name.
        /// </summary>
        public override void UsingChipMode(string chip)
        {
            // Unknown chip names fall back to the Briletec chip instead of failing.
            if (!Enum.TryParse(chip, out _currentBmsChip))
                _currentBmsChip = EBMSChip.Briletec;
        }

        protected override bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            var readCallback = new ReadBmsBatIdCallback
                               {
                                   Callback = callback
                               };
            // Any mode other than Tracking makes ReadBmsRegs build the full BmsRegisterSet.
            _readmode = ReadMode.BatteryIdentification;
            return ReadBmsRegs(readCallback);
        }

        protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            var readCallback = new ReadBmsTrackingCallback
                               {
                                   Callback = callback
                               };           
            // Tracking mode makes ReadBmsRegs build a BmsTrackingRegisterSet and makes the walker
            // read in tracking mode.
            _readmode = ReadMode.Tracking;
            return ReadBmsRegs(readCallback);
        }

        protected override bool _ReadBMS(SaveBMSData callback)
        {
            var readCallback = new ReadBmsDataCallback
                               {
                                   Callback = callback
                               };
            // This mode walks the full register set too; the callback serializes the filled set
            // through Exporter.
            _readmode = ReadMode.BatteryIdentification;
            return ReadBmsRegs(readCallback);
        }

        bool ReadBmsRegs(ReadModeCallback readMode)
        {
            // StartTime here and StopTime on completion give the duration that ToString reports.
            readMode.StartTime = DateTime.UtcNow;
            // The read is registered before the walk starts, so the finish handler can find it.
            _readMode.Set(readMode);

            RegisterSets.IRegisterSet[] regset;
            // _currentRegset is the set the finish handler passes on; the full set is also kept in
            // _regset, while the tracking set is built with this plugin passed in.
            if (_readmode != ReadMode.Tracking)
            {
                _regset = new BmsRegisterSet();
                _currentRegset = _regset;
                regset = _regset.GetRegisterSets;
            }
            else
            {
                var tracSet = new BmsTrackingRegisterSet(this);
                _currentRegset = tracSet;
                regset = tracSet.GetRegisterSets;
            }
            return Enumerate(regset);
        }

        internal bool Enumerate(RegisterSets.IRegisterSet[] regset)
        {
            // The walker gets the channel, the current mode and BmsRegisterSetFinished as its
            // completion handler; if no read is active it is never started and false is returned.
            var walker = new RegisterWalker(Channel, _readmode, BmsRegisterSetFinished);          
            // we are running
            return _readMode.Value != null && walker.Start(regset);
        }

        void BmsRegisterSetFinished(object sender, BmsRegisterReadArgs args)
        {          
            // Captured first, so the CompareSet at the end clears only this read.
            var readMode = _readMode.Value;
            // A null args value counts as a failure.
            var errorOccured = args?.Success != true;
            if (_readMode.Value != null)
            {
                _readMode.Value.StopTime = DateTime.UtcNow;            
                // On failure the callback receives null instead of the register set, so it reports
                // no data.
                _readMode.Value.DoCallback(args?.Response, args?.Success == true ? _currentRegset : null);
            }
          
            // Cleared after the callback so each read reports at most once; a read that the callback
            // started stays.
            _readMode.CompareSet(null, readMode);
        }

        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var ret = new Dictionary<string, ValidatableValue>();
            // A plain All display is shown in the mode a full read walks, matching what a full
            // read stores.
            if (displayMode == ReadMode.All)
                displayMode = ReadMode.BatteryIdentification;
            // An empty BmsRegisterSet is the target the serialized text is read back into, so the
            // stored text must use that set's fixed tag layout.
            var exporter = new Exporter(new BmsRegisterSet());
            exporter.Deserialize(serializedData);
            exporter.AddToDictionary(ref ret, _settings, displayMode);        
              
            return ret;
        }

        public double MinVoltage => 0;

        public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);

        public override int TrackingReadoutInterval => 10000;
        public override BMSModeRegister CommunicationMode => BmsChannelConfiguration.Mode;

        public override string ToString()
        {
            return "Briletec BMS Reader";
        }
    }
}
