/*
 * Reads a CAN battery through the cable adapter channel, switches the adapter between charge and
 * discharge mode, and offers firmware update and live measurement data. A read starts in
 * ReadBMSRegs, which stores a ReadModeCallback, builds a new CanBat_RegSet and calls PollNext.
 * Each answer from the bootloader version query, the property reader or the register reader calls
 * PollNext again, which moves ReadModeState through identification, parameter reads and register
 * reads. _ReadMode, _regset, ReadModeState and the two retry counters are shared by all these
 * handlers. A read ends when InvokeCallback or TimeoutReached passes the register set, or null, to
 * the stored callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.CableUnlocker.Interface;
using BelnoRo.Text;

namespace BelnoRo.BMS.CANBus_Bat
{
    /// <summary>
    /// BMS plugin that also provides dynamic data and firmware update; the base constructor
    /// receives the EBMSChip names as the selectable chip modes.
    /// </summary>
    public class CANBus_Battery : BMSPlugin, IDynamicDataProvider, IFirmwareUpdate
    {



        /// <summary>
        /// Static, so every plugin object shares these two checksum instances; the CRC16 one is
        /// built with the CAN polynomial constant.
        /// </summary>
        internal static readonly ChecksumCRC8 CRC8 = new ChecksumCRC8();
        internal static readonly ChecksumCRC16 CRC16 = new ChecksumCRC16(ChecksumCRC16.PolynominalCan);

        public enum EBMSChip
        {
            CanBus,
            TWS_10SxP
        }

        /// <summary>
        /// Steps of the PollNext read sequence. PollNext has no case for BootLoadTest, so a poll in
        /// that state sends nothing and returns true.
        /// </summary>
        private enum EBMSReadMode_State
        {
            read_ID_registers = 0,
            StartRead_IDParams = 1,
            Read_IDParams = 2,
            StartReadRegisters = 3,
            ReadRegisters = 4,
            ReadRegistersEnded = 5,
            BootLoadTest = 6
        }

        private bool _debugLogging;

        /// <summary>
        /// Poll budget that PollNext spends; ReadBMSRegs and the success paths set _triesLeft back
        /// to this value.
        /// </summary>
        private const int RetryCount = 10;

        private int _triesLeft;

        private readonly Bootloader _bootloader = new Bootloader(true);

        /// <summary>
        /// ReadBMSRegs tests only ReqBATID and ALL, to decide whether identification parameters are
        /// queued in the new register set.
        /// </summary>
        enum EReadMode
        {
            NONE = 0,
            ReqTRACKING = 1,
            ReqBATID = 2,
            ALL = 128,
            TRACKING = 129,
            BATID = 130
        }
        private EReadMode _readmode = EReadMode.ALL;

        private CANBat_Settings _settings = new CANBat_Settings();

        /// <summary>
        /// Stays TWS_10SxP until UsingChipMode parses another name; it is passed into every new
        /// CanBat_RegSet and into result decoding.
        /// </summary>
        private EBMSChip CurrentBMSChip = EBMSChip.TWS_10SxP;

        #region DynamicData

        private enum DynamicIdentifier
        {
            Voltage = 0,
            Current = 1,
            Temperature = 2,
            Remaining = 3
        }

        /// <summary>
        /// Holds the callback of the read in progress; while it is null, PollNext ends at once
        /// without sending.
        /// </summary>
        private readonly AtomicObject<ReadModeCallback> _ReadMode = new AtomicObject<ReadModeCallback>();
        #endregion
        #region "Constructors"

        /// <summary>
        /// Both readers are wired to their handlers before any read can start, and each receives
        /// the value _debugLogging has at this point.
        /// </summary>
        public CANBus_Battery()
        : base("CANbus Battery System 1.0 Support", BelnoRo.Core.Utils.GetAssemblyGuid(), "Support interface to the Can Battery System", "DalteVo", BelnoRo.Core.Utils.GetAssemblyVersion(), Enum.GetNames(typeof(EBMSChip)))
        {
            this.RegisterReader = new CANRegisterReader(this);
            this.RegisterReader.debugLogging = _debugLogging;
            this.RegisterReader.OnReadData += this.RegisterReader_OnReadData;
            this.RegisterReader.OnReadError += this.RegisterReader_OnReadError;
            this.ProppertyReader = new BatteryPropertyReader(this);
            this.ProppertyReader.debugLogging = _debugLogging;
            this.ProppertyReader.OnReadData += this.ProppertyReader_OnReadData;
            this.ProppertyReader.OnReadError += this.ProppertyReader_OnReadError;
            this.ProppertyReader.OnReadTimeOut += this.ProppertyReader_OnReadTimeOut;
            this.ReadModeState = CANBus_Battery.EBMSReadMode_State.read_ID_registers;
            this.ReadTrys = 0;
            this._regset = null;
            CreateDynamicDataDescription();
        }

        /// <summary>
        /// Passes false, so Dispose(bool) clears nothing when called from the finalizer.
        /// </summary>
        ~CANBus_Battery()
        {
            Dispose(false);
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Gets the cable unlocker of the battery slot
        /// </summary>
        internal ICableUnlocker Cable { get; private set; }
        /// <summary>
        /// Cable is refreshed from the slot first, because the discharge command sent below goes
        /// through it. _ReadMode.Reset drops a pending read callback without calling it. With the
        /// flag cleared, _LogicStateChanged sends discharge mode and returns false, so the returned
        /// value is just isCommunicating.
        /// </summary>
        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> done)
        {
            this.Cable = base.BatterySlot.CableUnlocker;
            ReadModeState = CANBus_Battery.EBMSReadMode_State.read_ID_registers;
            _ReadMode.Reset();
            // A reset always sends discharge mode, whatever an earlier prepare marked as done.
            _prepareFinished = false;

            bool isCommunicating;
            // True while the discharge command is on its way; its answer releases the channel
            // through done.
            return !_LogicStateChanged(LogicState.PrepareForDischarge, out isCommunicating, done) & isCommunicating;
        }

        public override BMSChannelConfiguration ChannelConfiguration
        {
            get
            {
                return ChannelConfigs.Battery;
            }
        }
        /// <summary>
        /// Names that do not parse fall back to TWS_10SxP; for example "CanBus" selects CanBus,
        /// while an empty or unknown name gives TWS_10SxP.
        /// </summary>
        public override void UsingChipMode(string chip)
        {
            if (!Enum.TryParse<EBMSChip>(chip, out this.CurrentBMSChip))
                this.CurrentBMSChip = CANBus_Battery.EBMSChip.TWS_10SxP;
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
            get
            {
                return BMSModeRegister.Serial;
            }
        }

        public override bool RequiresCableAdapter
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUpdate
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region "Save/Load CANBat_Settings"

        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        /// <summary>
        /// When ParseXML yields null, the previous settings stay in force and false is returned.
        /// </summary>
        public override bool ParseSettingsXML(string settings)
        {
            CANBat_Settings newSettings = CANBat_Settings.ParseXML(settings);
            if (newSettings == null)
                return false;

            _settings = newSettings;
            return true;
        }
        #endregion


        #region "Public functions"

        #region "Internal handling"

        /// <summary>
        /// Register read errors raise ReadTrys, which is shared with decode failures and goes back
        /// to zero only on a decoded frame or a new read. With MAX_READ_TRYS 300, the 301st such
        /// failure ends the read through TimeoutReached; earlier ones just poll again.
        /// </summary>
        private void RegisterReader_OnReadError(IBMSResponse resp)
        {
            if (++this.ReadTrys > MAX_READ_TRYS)
            {
                TimeoutReached(resp);
                return;
            }
            this.PollNext(resp);
        }

        /// <summary>
        /// A frame that fails to decode counts like a read error; a decoded frame clears ReadTrys
        /// and refills _triesLeft. Exceptions from decoding are swallowed, and the flow still polls
        /// again.
        /// </summary>
        private void RegisterReader_OnReadData(IBMSResponse resp, byte[] data)
        {
            try
            {
                if (_regset != null)
                {
                    if (!_regset.DecodeParameterValue(data))
                    {
                        if (++this.ReadTrys > MAX_READ_TRYS)
                        {
                            TimeoutReached(resp);
                            return;
                        }
                    }
                    else
                    {
                        this.ReadTrys = 0;
                        _triesLeft = RetryCount;
                    }
                }
            }
            catch (Exception)
            {

            }

            this.PollNext(resp);
        }

        /// <summary>
        /// Property errors do not raise ReadTrys; they only call PollNext, which spends one unit of
        /// _triesLeft, so repeated errors end the read once that budget runs out.
        /// </summary>
        private void ProppertyReader_OnReadError(IBMSResponse resp)
        {
            this.PollNext(resp);
        }

        /// <summary>
        /// The budget is refilled before decoding, so it is refilled even when DecodeProppertyValue
        /// throws.
        /// </summary>
        private void ProppertyReader_OnReadData(IBMSResponse resp, byte[] data)
        {
            _triesLeft = RetryCount;
            try
            {
                if (_regset != null)
                {
                    this._regset.DecodeProppertyValue(data);
                }
            }
            catch (Exception)
            {
            }
            this.PollNext(resp);
        }
        /// <summary>
        /// Takes the pending callback out of _ReadMode and reports the result to it; when no
        /// callback is pending, nothing is reported.
        /// </summary>
        private void InvokeCallback(IBMSResponse resp, CanBat_RegSet regset)
        {
            var readMode = _ReadMode.Reset();
            if (readMode != null)
            {
                readMode.DoCallback(resp, regset);
            }
        }

        #endregion


        #region "Read/print BMS info"

        /// <summary>
        /// _readmode must be set before ReadBMSRegs, which reads it to decide whether
        /// identification parameters are set up.
        /// </summary>
        protected override bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            ReadBmsBatIdCallback readMode = new ReadBmsBatIdCallback();
            readMode._callback = callback;

            this._readmode = CANBus_Battery.EReadMode.ReqBATID;
            return ReadBMSRegs(readMode);
        }

        /// <summary>
        /// Tracking reads use ReqTRACKING, so ReadBMSRegs skips SetupReadParameters for them.
        /// </summary>
        protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            ReadBmsTrackingCallback readMode = new ReadBmsTrackingCallback();
            readMode._callback = callback;

            this._readmode = CANBus_Battery.EReadMode.ReqTRACKING;
            return ReadBMSRegs(readMode);
        }

        /// <summary>
        /// ALL queues the identification parameters as well as the registers.
        /// </summary>
        protected override bool _ReadBMS(SaveBMSData callback)
        {
            ReadBmsDataCallback readMode = new ReadBmsDataCallback();
            readMode._callback = callback;

            this._readmode = CANBus_Battery.EReadMode.ALL;
            return ReadBMSRegs(readMode);
        }

        /// <summary>
        /// Limit on failed register reads and failed decodes counted in ReadTrys.
        /// </summary>
        private const uint MAX_READ_TRYS = 300U;

        private uint ReadTrys;

        /// <summary>
        /// Register set of the current read; each new read builds a fresh one and hands it the
        /// previous set.
        /// </summary>
        private CanBat_RegSet _regset;

        private EBMSReadMode_State _readmodestate;

        private CANRegisterReader RegisterReader;

        private BatteryPropertyReader ProppertyReader;

        /// <summary>
        /// Volatile, so a value written in an adapter callback through GotoFinished is seen by
        /// later _LogicStateChanged calls.
        /// </summary>
        private volatile bool _prepareFinished = false;
        #endregion

        #region "Support BatteryLogic"

        /// <summary>
        /// Returns true when nothing has to be sent. Returns false while a mode command is on its
        /// way; isCommunicating then holds whether the adapter accepted the send, and done is
        /// called from the command's answer. If the send is refused, isCommunicating stays false
        /// and done is not called.
        /// </summary>
        protected override bool _LogicStateChanged(LogicState state, out bool isCommunicating, Action<IBMSResponse> done)
        {
            isCommunicating = false;
            switch (state)
            {
                case LogicState.PrepareForCharging:
                    // One flag gates both directions. Once a charge or discharge command has
                    // succeeded, PrepareForCharging and PrepareForDischarge return true without sending
                    // anything, and done is not called, until another state or a reset clears it.
                    if (_prepareFinished)
                        return true;

                    isCommunicating = SendGotoChargeMode((res, resp) =>
                    {
                        GotoFinished(res);
                        done(resp);
                    });
                    return false;
                case LogicState.PrepareForDischarge:

                    if (_prepareFinished)
                        return true;

                    isCommunicating = SendGotoDischargeMode((res, resp) =>
                    {
                        GotoFinished(res);
                        done(resp);
                    });
                    return false;
            }
            // Any other logic state clears the flag, so the next PrepareForCharging sends charge
            // mode again.
            _prepareFinished = false;
            return true;
        }

        /// <summary>
        /// A failed command leaves the flag false, so the next prepare request sends the command
        /// again.
        /// </summary>
        private void GotoFinished(bool success)
        {
            _prepareFinished = success;
        }
        #endregion

        /// <summary>
        /// Counters and reader channels are set up before the register set is built, and the
        /// callback is stored before PollNext, because PollNext ends the read when _ReadMode is
        /// empty. ReadModeState is not reset here, so after a completed read the next one begins in
        /// ReadRegistersEnded rather than at read_ID_registers.
        /// </summary>
        private bool ReadBMSRegs(ReadModeCallback ReadMode)
        {
            this.ReadTrys = 0;


            this._ReadMode.Set(ReadMode);

            this._triesLeft = RetryCount;
            this.RegisterReader.channel = base.Channel;
            this.ProppertyReader.channel = base.Channel;
            this._regset = new CanBat_RegSet(this.CurrentBMSChip, base.Channel, this._debugLogging, this._regset);
            if (_readmode == EReadMode.ReqBATID || _readmode == EReadMode.ALL)
                this._regset.SetupReadParameters();
            return this.PollNext(null);
        }

        private void ReceivedBytes_IDRegister(object sender, IBMSResponse response)
        {
            if (response.Register == 0)
            {
                var received = "IDRegister ";
                foreach (var b in response.Data)
                {
                    received += Utils.Format(":{0:x}", b);
                }

                if (CRCBufferCalculator.ValidateChecksum(response))
                    this.ReadModeState = CANBus_Battery.EBMSReadMode_State.StartRead_IDParams;
                else
                    this.ReadModeState = CANBus_Battery.EBMSReadMode_State.read_ID_registers;
            }
            this.PollNext(response);
        }


        /// <summary>
        /// A null info ends the read with a null register set. Only a matching vendor and product
        /// ID move the state on to parameter reading; any other answer leaves read_ID_registers in
        /// place, so PollNext queries the version again and spends budget until it runs out.
        /// </summary>
        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            if (info == null)
            {
                InvokeCallback(null, null);
                return;
            }

            if (info.VendorID == 0x88D && info.ProductID == 1)
            {
                this.ReadModeState = CANBus_Battery.EBMSReadMode_State.StartRead_IDParams;
                
            }
            this.PollNext(null);
        }
        internal bool PollNext(IBMSResponse resp)
        {
            // Each call spends one unit of _triesLeft, even when a reader event triggers it. After
            // ReadBMSRegs sets 10, calls see 10..1 and proceed, and the 11th sees 0 and ends the
            // read with a null register set. The ReadModeState setter, each decoded frame and each
            // parameter answer refill the budget.
            if (this._ReadMode.Value == null || this._triesLeft-- <= 0)
            {
                InvokeCallback(resp, null);
                return false;
            }

            // Each case sends at most one request to the device; the answer to that request calls
            // PollNext again.
            switch (this.ReadModeState)
            {
                case CANBus_Battery.EBMSReadMode_State.read_ID_registers:
                    if (_bootloader != null)
                        _bootloader.GetVersionInformation(Channel, ReceivedFirmwareInformation);
                    break;

                // Sends the first property request, then waits in Read_IDParams for its answer.
                case CANBus_Battery.EBMSReadMode_State.StartRead_IDParams:
                    if ((this._regset != null) && (this.ProppertyReader != null))
                    {
                        ushort subn;
                        bool hasNext;
                        _regset.GetNextProppertyToRead(out subn, out hasNext);
                        ProppertyReader.ReadBatteryPropery(subn);
                        ReadModeState = CANBus_Battery.EBMSReadMode_State.Read_IDParams;
                    }
                    break;

                // Each poll in Read_IDParams sends the next property request from the register
                // set.
                case CANBus_Battery.EBMSReadMode_State.Read_IDParams:
                    if ((this._regset != null) && (this.ProppertyReader != null))
                    {
                        ushort subn;
                        bool hasNext;
                        _regset.GetNextProppertyToRead(out subn, out hasNext);
                        ProppertyReader.ReadBatteryPropery(subn);
                        // The state moves to StartReadRegisters on a poll where
                        // GetNextProppertyToRead reports hasNext true; otherwise it stays, and the
                        // next property answer asks for another property.
                        if (hasNext)
                        {
                            ReadModeState = CANBus_Battery.EBMSReadMode_State.StartReadRegisters;
                        }
                    }
                    break;

                // Sends the first register request, moves to ReadRegisters and returns at once.
                case CANBus_Battery.EBMSReadMode_State.StartReadRegisters:
                    {
                        if (this.RegisterReader != null)
                        {
                            this.RegisterReader.ReadNextCanMessageRegister();
                        }

                        this.ReadModeState = CANBus_Battery.EBMSReadMode_State.ReadRegisters;
                        return true;
                    }

                // When the register set is complete, the callback receives it and the state
                // becomes ReadRegistersEnded. InvokeCallback empties _ReadMode, so further polls
                // for this read end at the top check.
                case CANBus_Battery.EBMSReadMode_State.ReadRegisters:
                    if (this._regset.IsReadCompleate)
                    {
                        InvokeCallback(resp, this._regset);
                        ReadModeState = CANBus_Battery.EBMSReadMode_State.ReadRegistersEnded;
                        return true;
                    }
                    else
                    {
                        if (this._ReadMode.Value != null)
                        {
                            if (this._debugLogging)
                                Channel.LogDebug(Source.BMSPlugin, "reading can register : ");

                            if (this.RegisterReader != null)
                            {
                                this.RegisterReader.ReadNextCanMessageRegister();
                            }
                        }
                    }
                    break;

                // Reached on the first poll of a read that follows a completed one: the adapter
                // FIFO is reset and a watchdog message sent before reading goes on; if either send
                // is refused, PollNext returns false.
                case CANBus_Battery.EBMSReadMode_State.ReadRegistersEnded:
                    {
                        if (!SendResetFIFO())
                            return false;

                        if (false == SendBMSWatchDogMessage(base.Channel))
                            return false;

                        // Parameters still needed take the read back to Read_IDParams; otherwise
                        // it goes straight to register reading.
                        if (this.ProppertyReader != null && _regset != null && _regset.NeedToReadParameters())
                        {
                            ushort subn;
                            bool hasNext;
                            _regset.GetNextProppertyToRead(out subn, out hasNext);
                            ProppertyReader.ReadBatteryPropery(subn);
                            ReadModeState = CANBus_Battery.EBMSReadMode_State.Read_IDParams;
                        }
                        else
                        {
                            if (this.RegisterReader != null)
                            {
                                this.RegisterReader.ReadNextCanMessageRegister();
                            }
                            ReadModeState = CANBus_Battery.EBMSReadMode_State.ReadRegisters;
                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// The setter refills _triesLeft only when it is given the state it already holds; a change
        /// of state, such as ReadRegistersEnded to ReadRegisters, keeps the current budget.
        /// </summary>
        private CANBus_Battery.EBMSReadMode_State ReadModeState
        {
            get
            {
                return this._readmodestate;
            }
            set
            {
                if (this._readmodestate == value)
                {
                    this._triesLeft = CANBus_Battery.RetryCount;
                }
                this._readmodestate = value;
            }
        }

        /// <summary>
        /// The FIFO reset answer is ignored; the return value only says whether the command was
        /// sent.
        /// </summary>
        private bool SendResetFIFO()
        {
            return Cable.ResetFifo(IgnoredWriteCallback);
        }

        /// <summary>
        /// Passes the adapter's success flag and response to finished; a null finished is skipped.
        /// </summary>
        private bool SendGotoChargeMode(Action<bool, IBMSResponse> finished)
        {
            return Cable.SetChargeMode((sender, args) =>
            {
                if (finished != null)
                    finished(args.Success, args.Response);
            });
        }

        private bool SendGotoDischargeMode(Action<bool, IBMSResponse> finished)
        {
            return Cable.SetDischargeMode((sender, args) =>
            {
                if (finished != null)
                    finished(args.Success, args.Response);
            });
        }

        /// <summary>
        /// Builds the watchdog frame, wraps it with the battery address and CRC through
        /// CRCBufferCalculator, and writes it; the device's answer is ignored. False means the
        /// channel refused the write.
        /// </summary>
        private bool SendBMSWatchDogMessage(IBMSChannel channel)
        {
            byte[] messageData = CanMessages.CreateBmsWatchDogMessage().GetDataBuffer();
            byte[] sendBuffer = CRCBufferCalculator.CreateSendBufferWithCRC(ChannelConfigs.Battery.Address, true, 32, messageData);
            if (!channel.BMSWrite(ChannelConfigs.Battery, 32, sendBuffer, (o, response) =>
            {
                IgnoredWriteCallback(null, CableAdapterEventArgs.Create(response));
            }))
                return false;
            return true;
        }

        /// <summary>
        /// Reads Success and discards it; used where a write's answer does not matter.
        /// </summary>
        private void IgnoredWriteCallback(object sender, CableAdapterEventArgs response)
        {
            _ = response.Success;
        }

        private void ProppertyReader_OnReadTimeOut(IBMSResponse resp)
        {
            this.TimeoutReached(resp);
        }

        /// <summary>
        /// Ends the read with a null register set, the same result a caller sees for a failed read,
        /// and logs which read mode was pending.
        /// </summary>
        private void TimeoutReached(IBMSResponse resp)
        {
            var readMode = _ReadMode.Reset();
            if (readMode != null)
            {
                readMode.DoCallback(resp, null);
            }

            Channel.LogDebug(Source.BMSPlugin, "BMS Timeout reached while trying to process: {0}->{1}", this, readMode);
        }
        #endregion


        #region "Support UI settings"

        public override ISettingsUI SettingsUI
        {
            get
            {
                return new SettingsUI(Resource.nodeName, _settings);
            }
        }
        /// <summary>
        /// Returns an empty dictionary when the data cannot be deserialized; otherwise the register
        /// set gets the current chip and debug flag before it adds its values.
        /// </summary>
        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var data = new Dictionary<string, ValidatableValue>();
            CanBat_RegSet regset;
            if (!serializedData.Deserialize(out regset))
                return data;
            regset.CurrentBMSChip = this.CurrentBMSChip;
            regset.DebugEnabled = this._debugLogging;
            regset.AddResultDataToDictionary(ref data, _settings, displayMode);
            return data;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path clears the pending read callback, which is dropped without being
        /// called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _ReadMode.Reset();
            }
        }
        #endregion
        #region DynamicDataProvider


        public IDynamicDataDescription[] DataDescription
        {
            get
            {
                return this._dynamicDataDescriptions.Values.ToArray();
            }
        }


        public DataSource DataSource
        {
            get
            {
                return DataSource.BMS;
            }
        }
        public object GetInterface()
        {
            return Channel;
        }

        private bool HasDynamicDataDescription
        {
            get
            {
                return _dynamicDataDescriptions.Count > 0;
            }
        }

        /// <summary>
        /// Filled once by the constructor; Dictionary.Add throws on a duplicate identifier, so each
        /// identifier is added exactly once.
        /// </summary>
        private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

        /// <summary>
        /// Adds one description per DynamicIdentifier member, so Create finds a description for
        /// each of the four identifiers.
        /// </summary>
        private void CreateDynamicDataDescription()
        {
            Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
            Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
            Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");
            Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
        }

        private void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
        {
            var desc = new DynamicDataDescription(type, yName);
            // The plugin supplies only Y values; the application sets X.
            desc.XMustBeSetByApplication = true;
            _dynamicDataDescriptions.Add(identifier, desc);
        }

        private readonly AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> _dynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();

        /// <summary>
        /// Stores the caller's callback and starts a tracking read; callbackDynamicBMSTrackingData
        /// turns its result into dynamic data.
        /// </summary>
        protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            _dynamicDataCallback.Set(callback);
            return _ReadBMS_TrackingRegs(callbackDynamicBMSTrackingData);
        }

        /// <summary>
        /// Normal tracking-data handling runs first; then the data is passed on as four values in a
        /// fixed order, voltage, current, temperature and remaining capacity. A failed read (null
        /// data) gives the caller an empty array. InvokeAndClear is used on both paths, and the
        /// tracking data is released only after the callback has run.
        /// </summary>
        private void callbackDynamicBMSTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
        {
            DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);

            if (pluginData != null)
            {
                var data = new List<IDynamicData>()
                {
                   Create(DynamicIdentifier.Voltage, pluginData.Voltage),
                   Create(DynamicIdentifier.Current, pluginData.Current),
                   Create(DynamicIdentifier.Temperature, pluginData.Temperature),
                   Create(DynamicIdentifier.Remaining, pluginData.RemainingCapacity)
                };
                _dynamicDataCallback.InvokeAndClear(this, resp, data.ToArray());
                pluginData.Release();
                return;
            }
            _dynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[] { });

        }

        /// <summary>
        /// The dictionary indexer throws for an identifier without a description.
        /// </summary>
        private IDynamicData Create(DynamicIdentifier identifier, double yValue)
        {
            return DynamicData.CreateFromOrigin(_dynamicDataDescriptions[identifier], yValue);
        }
        /// <summary>
        /// Explicit interface implementation; it routes through the base class's GetDynamicData
        /// rather than calling _GetDynamicData directly.
        /// </summary>
        bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return base.GetDynamicData(fromInterface, callback);
        }
        #endregion
        #region "implement IFirmwareUpdate"

        public override string ToString()
        {
            return "CANbus BMS Reader";
        }

        /// <summary>
        /// Each firmware entry point checks the device against SupportedBootloaderDevices, then
        /// delegates to the same Bootloader instance that PollNext uses for version queries.
        /// </summary>
        public override bool GetVersionInformation(BootloadDevice device, Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.GetVersionInformation(Channel, versionInfo);
        }

        public override bool Update(BootloadDevice device, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startTimeoutTimer = -1)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.Update(Channel, progressMonitor, callback, startTimeoutTimer);
        }

        public override bool Update(BootloadDevice device, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startTimeoutTimer = -1)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.Update(Channel, firmwareFile, progressMonitor, callback, startTimeoutTimer);
        }

        public override bool Download(BootloadDevice device, string fileLocation, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startTimeoutTimer = -1)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.Download(Channel, fileLocation, progressMonitor, callback, startTimeoutTimer);
        }

        public Form GetUpdateForm(BootloadDevice device)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.GetUpdateForm(BatterySlot, device);
        }

        public string[] AvailableFirmwareFiles
        {
            get
            {
                return _bootloader.AvailableFirmwareFiles;
            }
        }

        /// <summary>
        /// A new array on each call, holding only BootloadDevice.BMS.
        /// </summary>
        public BootloadDevice[] SupportedBootloaderDevices
        {
            get
            {
                return new[] { BootloadDevice.BMS };
            }
        }
        #endregion

    }
}
