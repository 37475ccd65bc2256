/*
 * Reads a battery management system over a BMS channel and turns its register readouts, commands,
 * event log and firmware updates into the host plugin's callbacks and state. Each readout builds a
 * register set and a callback wrapper, stores the wrapper in `_readMode`, and walks the set with a
 * `RegisterWalker` whose register accesses come back through `Read`/`Write`. The first readout
 * after a reset walks the configuration set before the requested one. `BmsRegisterSetFinished` or
 * `EventLogReadResult` then reports the result and clears `_readMode`. Tracking readouts also
 * update the BMS mode, the fully-charged debounce and the discharge readiness, which
 * `_LogicStateChanged` consults when the host logic moves between states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Windows.Forms;
using BelnoRo.BMS.FENRETO.EventLog;
using BelnoRo.BMS.FENRETO.GUI;
using BelnoRo.BMS.FENRETO.Operations;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.BMS.FENRETO.Settings;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using IRegisterSet = BelnoRo.BMS.FENRETO.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.FENRETO
{
    public class FENRETO : BmsDynamicDataProvider, IBMSEventLogPlugin, IBMSPlugin, IPlugin, IBatteryIdentificationProvider,
        IDictifyableOutput, IBMSClient, IFirmwareUpdate, IParentDevice, IParentDevice<ISBSResponse, ISbsRegister>
    {
        internal static int MaximumRetryCount = 3;

        #region Constants

        /// <summary>
        /// Delay for the channel timer that reports the last tracking response when discharge is
        /// refused; the event log timeout's comment treats these timer values as milliseconds, so
        /// this is 10 ms.
        /// </summary>
        private const int SmallLongInterval = 10;

        /// <summary>
        /// Sentinel meaning "no debounce running": `UtcNow - MaxValue` is negative, so the
        /// 60-second check in `FilterFullyCharged` can never pass while this value is stored.
        /// </summary>
        private static readonly DateTime FullyChargedDebounceTimeReset = DateTime.MaxValue;

        /// <summary>
        /// A fully-charged indication must persist this long (60 s) during charging before it is
        /// passed on.
        /// </summary>
        private static readonly TimeSpan FullyChargedDebounceTime = new TimeSpan(0, 0, 60);
        #endregion Constants

        #region Members

        private readonly Bootloader _bootloader = new Bootloader(true);

        /// <summary>
        /// Starts with every vendor default master password; `ParseSettingsXML` replaces the whole
        /// object.
        /// </summary>
        private Settings.Settings _settings = new Settings.Settings { MasterPasswords = VendorSettingsMapping.Defaults.ToList() };
        /// <summary>
        /// Callback of the readout in progress, or null when idle; set by `ReadBmsRegs` and
        /// `_ReadBMSEventLog`, cleared when the readout finishes.
        /// </summary>
        private readonly AtomicObject<ReadModeCallback> _readMode = new AtomicObject<ReadModeCallback>();
        /// <summary>
        /// Set by the event log timeout timer; while set, `Read` turns responses for register 0x5c
        /// into failures.
        /// </summary>
        private readonly AtomicBool _eventLogReadoutTimedout = new AtomicBool();
        /// <summary>
        /// Times the event log readout for the duration shown in its result message.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Log control register held during an event log readout or erase; `Done` is called on it
        /// when that operation ends or the plugin resets.
        /// </summary>
        private readonly AtomicObject<LogControlRegister> _logControlReg = new AtomicObject<LogControlRegister>();
        /// <summary>
        /// True once the configuration register set was read successfully; until then `ReadBmsRegs`
        /// walks `_bmsConfig` before the requested set.
        /// </summary>
        private readonly AtomicBool _initialized = new AtomicBool();
        /// <summary>
        /// True only while the latest tracking readout reported `Discharging`;
        /// `PrepareForDischarge` is allowed only when it is set.
        /// </summary>
        private readonly AtomicBool _readyForDischarge = new AtomicBool();
        /// <summary>
        /// Latest tracking response, passed to `done` when discharge is refused.
        /// </summary>
        private readonly AtomicObject<IBMSResponse> _lastBmsTrackingResponse = new AtomicObject<IBMSResponse>();
        private readonly AtomicEnum<BmsMode> _lastBmsMode = new AtomicEnum<BmsMode>(BmsMode.Bootloader);
        /// <summary>
        /// Start of the current fully-charged debounce window, or the reset sentinel.
        /// </summary>
        private DateTime _fullyChargedDebounce = FullyChargedDebounceTimeReset;
        /// <summary>
        /// Set on every `Charging` logic tick and cleared on entering `Ready` or `ReadBMS`;
        /// fully-charged filtering and charge-control checks run only while it is set.
        /// </summary>
        private volatile AtomicBool _charging = new AtomicBool();
        /// <summary>
        /// Latches true once a tracking readout during charging shows a mode from
        /// `Error_Over_Charge` to `Energy_Destruction`; cleared on entering `PrepareForCharging`.
        /// </summary>
        private volatile AtomicBool _chargeDetected = new AtomicBool();
        
        #endregion Members

        #region Constructor

        /// <summary>
        /// Every `EBMSChip` name is offered as a chip mode; `UsingChipMode` maps the chosen name
        /// back onto the enum.
        /// </summary>
        public FENRETO() : base("FENRETO Support Plugin",
            Utils.GetAssemblyGuid(),
            "Support interface for the CAN & SMBus FENRETO battery management system",
            "Northwind Labs",
            Utils.GetAssemblyVersion(),
            Enum.GetNames(typeof(EBMSChip)))
        {
            // Both are built with this plugin as parent, so their register traffic goes through
            // `Read` and `Write`.
            _bmsConfig = new BmsConfigRegisterSet(this);
            _commandRegister = new BmsCommandRegister(this);
        }

#endregion Constructor

        /// <summary>
        /// Clearing `_initialized` makes the next readout re-read the configuration set, and any
        /// held log control register is released.
        /// </summary>
        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            _initialized.Reset();
            _readyForDischarge.Reset();
            _nextBigReadout = 0;
            _logControlReg.Reset()?.Done();
            CurrentConfiguration.DebugTransactions = false;
            return false;
        }

        #region Settings

        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public override bool ParseSettingsXML(string settings)
        {
            // A null parse result leaves the current settings untouched.
            Settings.Settings readSettings = Settings.Settings.ParseXML(settings);
            if (readSettings == null)
            {
                return false;
            }

            //Use 'merge' to make sure that stuff that don't exist are still propagated
            bool foundDefault;
            // Appends each vendor default whose `VendorID` is missing from the parsed passwords;
            // for example, with defaults A and B and an XML holding only B, the result keeps B's
            // stored entry and adds A's default.
            foreach (MasterPasswordSettings def in VendorSettingsMapping.Defaults)
            {
                foundDefault = false;
                foreach (MasterPasswordSettings mp in readSettings.MasterPasswords)
                {
                    if (mp.VendorID == def.VendorID)
                    {
                        foundDefault = true;
                        break;
                    }
                }

                if (!foundDefault)
                {
                    readSettings.MasterPasswords.Add(def);
                }
            }
            //done merge

            _settings = readSettings;

            return true;
        }
#endregion Settings

        string IDictifyableOutput.GeneratorName => Name;

        #region BmsPlugin

        public override BMSChannelConfiguration ChannelConfiguration => CurrentConfiguration;

        public override string BmsPluginState => _lastBmsMode.Value.ToString();

        public override void UsingChipMode(string chip)
        {
            // An unknown chip name falls back to FENRETO, which also means no cable adapter and only
            // the FENRETO bootloader device.
            if (!Enum.TryParse(chip, out _currentBmsChip))
            {
                _currentBmsChip = EBMSChip.FENRETO;
            }
        }

        internal BatteryModeRegister Mode => _bmsConfig.BatteryMode;

        internal BmsProtocolRegister Protocol => _bmsConfig.Protocol;

        internal static readonly BMSChannelConfiguration CommI2cConfig = new BMSChannelConfiguration
        {
            Address = 0xB,
            Mode = BMSModeRegister.I2CUseStopStart,
            InternalNackRetryCount = 3,
            SoftwareExtension = BMSExtensionMode.SbsWithPec
        };

        internal static readonly BMSChannelConfiguration CommCanConfig = new BMSChannelConfiguration
        {
            Address = 0xB,
            Mode = BMSModeRegister.I2CUseStopStart,
            InternalNackRetryCount = 3,
            SoftwareExtension = BMSExtensionMode.Sbs
        };

        /// <summary>
        /// Chosen on every access from the channel's protocol: CAN uses the plain SBS extension,
        /// and every other protocol uses SBS with PEC.
        /// </summary>
        internal BMSChannelConfiguration CurrentConfiguration =>
            Channel.Protocol == CommunicationProtocol.CAN ? CommCanConfig : CommI2cConfig;

        private EBMSChip _currentBmsChip;
        private readonly BmsConfigRegisterSet _bmsConfig;
        private readonly BmsCommandRegister _commandRegister;
        private int _nextBigReadout;
        internal const int MaxNumberOfCells = 15;

        protected override bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            // Wraps the host callback so the walker's result is turned into identification data.
            ReadBmsBatIdCallback readCallback = new ReadBmsBatIdCallback(callback);
            return ReadBmsRegs(new BmsIdentificationRegisterSet(this), readCallback);
        }

        protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            ReadBmsTrackingCallback readCallback = new ReadBmsTrackingCallback();
            // The callback is assigned after construction because the lambda needs `readCallback`
            // itself to reach its register set.
            readCallback.Callback = (guid, resp, data) =>
                TrackingDataCallback(readCallback, guid, resp, data, callback);
            IRegisterSet registerSet = new BmsTrackingRegisterSet(this);
            return ReadBmsRegs(registerSet, readCallback);
        }

        /// <summary>
        /// Handles a finished tracking readout. When both data and register set are present, it
        /// updates the BMS mode and filters the fully-charged flag. If charge control then has to
        /// be switched off, the host callback is delayed until that command completes. In every
        /// other case the host callback runs at once. On both paths `_readMode` is cleared after
        /// the callback.
        /// </summary>
        private void TrackingDataCallback(ReadBmsTrackingCallback source,
            string pluginGuid,
            IBMSResponse resp,
            BMSTrackingData pluginData,
            SaveBMSTrackingData callback)
        {
            ShortTrackingRegisterSet registerSet = source.RegisterSet;
            // Stored before anything else, so a later refused discharge reports the newest
            // response, even a failed one.
            _lastBmsTrackingResponse.Set(resp);
            if (pluginData != null
                && registerSet != null
            )
            {
                ProcessBmsState(registerSet.State.Mode);
                FilterFullyCharged(pluginData, registerSet.State.Mode);
                // The cast yields null for any other register set type, and `CheckChargeControl`
                // then returns false.
                if (CheckChargeControl(registerSet as BmsTrackingRegisterSet, () =>
                {
                    callback?.Invoke(pluginGuid, resp, pluginData);
                    _readMode.Set(null);
                }))
                {
                    return;
                }
            }

            callback?.Invoke(pluginGuid, resp, pluginData);
            _readMode.Set(null);
        }

        /// <summary>
        /// Logs a warning only when the mode differs from the previous readout; discharge readiness
        /// follows the new mode on every call.
        /// </summary>
        private void ProcessBmsState(BmsMode mode)
        {
            BmsMode newBmsMode = mode;
            if ((BmsMode) _lastBmsMode != newBmsMode)
            {
                ((ILogger) Channel).LogWarning(Source.BMSPlugin, $"BMS State change from '{_lastBmsMode}' to '{newBmsMode}'");
            }

            _lastBmsMode.Set(newBmsMode);
            _readyForDischarge.Set(newBmsMode == BmsMode.Discharging);
        }

        /// <summary>
        /// We need to filter the "FullyCharged" bit from the FENRETO
        /// Since we want to see a rising debounced edge to verify that a battery has been charged even if we start
        /// with charging a battery which is already 'FullyCharged'
        /// </summary>
        private void FilterFullyCharged(BMSTrackingData pluginData, BmsMode state)
        {
            // Outside charging, or without a reported value, the flag passes through unfiltered.
            if (!pluginData.FullyCharged.HasValue || !_charging)
            {
                return;
            }

            // Check here, since we only want to run with an activated charger
            _chargeDetected.Set(_chargeDetected || (state >= BmsMode.Error_Over_Charge && state <= BmsMode.Energy_Destruction));

            // Debounce this state until a certain timeout in the charging state occurs
            if (pluginData.FullyCharged.Value || state == BmsMode.Discharging)
            {
                // Trace: the first true reading finds the sentinel, so the difference is negative;
                // the flag is forced false and the window starts. Readings from 60 s later on keep
                // `FullyCharged` as reported and set `ChargeFailed` when no charge mode was ever
                // seen.
                if (DateTime.UtcNow - _fullyChargedDebounce >= FullyChargedDebounceTime)
                {
                    pluginData.ChargeFailed = !_chargeDetected;
                }
                else
                {
                    pluginData.FullyCharged = false;
                    if (_fullyChargedDebounce == FullyChargedDebounceTimeReset)
                    {
                        _fullyChargedDebounce = DateTime.UtcNow;
                    }
                }
            }
            else
            {
                // Any reading that is neither fully charged nor `Discharging` restarts the
                // debounce from scratch.
                _fullyChargedDebounce = FullyChargedDebounceTimeReset;
                pluginData.FullyCharged = false;
            }
        }

        /// <summary>
        /// Returns true only when a disable command was started; `finalizeAction` then runs from
        /// its completion. On false the caller delivers the result itself, including when the
        /// command could not be started.
        /// </summary>
        private bool CheckChargeControl(BmsTrackingRegisterSet registerSet, Action finalizeAction)
        {
            if (!_charging || registerSet == null)
            {
                return false;
            }

            // Check if Charge Control is disabled, no need to do anything
            if (registerSet.ChargeControl.ChargeControl.Mode == ChargeControl.ChargeControlMode.ChargeControlOff)
            {
                return false;
            }
            
            // Try to disable Charge Control
            // if that fails, still try to read out the registers
            return DisableChargeControl((o, response, result) =>
            {
                ((ILogger) Channel).LogWarning(Source.BMSCommunication, result.Message);
                // The message is logged and the readout delivered whether disabling succeeded or
                // failed.
                finalizeAction();
            });
        }

        protected override bool _ReadBMS(SaveBMSData callback)
        {
            ReadBmsDataCallback readCallback = new ReadBmsDataCallback(callback);
            return ReadBmsRegs(new BmsRegisterSet(this), readCallback);
        }

#region EventLog
        /// <summary>
        /// Unlike the other readouts, this does not go through `ReadBmsRegs`, so the channel is not
        /// reset and the configuration set is not read first.
        /// </summary>
        protected override bool _ReadBMSEventLog(SaveBMSEventLog callback)
        {
            ReadBmsEventLogCallback readCallback = new ReadBmsEventLogCallback(callback);
            readCallback.StartTime = DateTime.UtcNow;
            _readMode.Set(readCallback);
            RegisterWalker walker = new RegisterWalker(this, readCallback.ReadMode, EventLogReadResult);

            _stopwatch.Start();
            LogParserRegisterSet parserRegisterSet = new LogParserRegisterSet(this, BatterySlot);
            _logControlReg.Set(parserRegisterSet.LogControl);
            // Cleared before starting, so a timeout from an earlier readout cannot fail this one.
            _eventLogReadoutTimedout.Reset();
            if(walker.Start(parserRegisterSet))
            {
                // Give the Eventlog readout a timeout in case something crashes in it to prevent blocking the FENRETO
                // Set to 5 minutes for now, this time may need to be adjusted to work faster!
                _eventLogTimeout = Channel.StartJalmetecTimer(300000, ctxt => {_eventLogReadoutTimedout.Set(); }, "FENRETO Eventlog read timeout");
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Clears the timeout flag and changes the timer before reporting, so later reads of
        /// register 0x5c are not failed. On success the callback receives the walker's first
        /// register set, which is the parser set passed to `Start`. The log control register is
        /// released last.
        /// </summary>
        private void EventLogReadResult(object sender, ISBSResponse args)
        {
            _eventLogReadoutTimedout.Reset();
            _eventLogTimeout.Change(-1, -1);
            _stopwatch.Stop();
            string resultInfo = $"FENRETO event log readout finished in {_stopwatch.Elapsed}";
            RegisterWalker walker = sender as RegisterWalker;
            if (args != null && args.Success && walker != null)
            {
                _readMode.Reset()?.DoCallback(args, walker.RegisterSets[0], ResultInformation.FinishedSuccessful(
                    resultInfo));
            }
            else
            {
                _readMode.Reset()?.DoCallback(args, null, ResultInformation.Failure(
                    $"FENRETO Failed to read the event log {_stopwatch.Elapsed}"));
            }

            _logControlReg.Reset()?.Done();
        }
#endregion EventLog

        /// <summary>
        /// Parses each log item into an event and copies that event's report columns onto the item;
        /// returns false when there is no data or no log list.
        /// </summary>
        public bool TranslateBMSEventLog(BMSEventLogData data)
        {
            if (data?.EventLog == null)
            {
                return false;
            }

            List<IBMSEventLogItem> eventLog = data.EventLog;
            int size = eventLog.Count;
            for (int i = 0; i < size; i++)
            {
                IBMSEventLogItem item = eventLog[i];
                IEvent ev = Event.Parse(item);
                item.ReportColumns = ev.ReportColumns;
            }

            return true;
        }

        /// <summary>
        /// Unlisted commands return false without touching the channel. Erase holds the log control
        /// register until its completion callback releases it, then forwards the result.
        /// </summary>
        protected override bool _DoCommand(BmsCommand command, string password, Action<object, IBMSResponse, ResultInformation> finished)
        {
            switch (command)
            {
                case BmsCommand.DisableChargeControl:
                    return DisableChargeControl(finished);
                case BmsCommand.EraseEventLog:
                    LogEraseStateProcess eraseState = new LogEraseStateProcess(this);
                    _logControlReg.Set(eraseState.LogControl);
                    return eraseState.StartErase((obj, resp, result) =>
                    {
                        _logControlReg.Reset()?.Done();
                        finished.Invoke(obj, resp, result);
                    });
                case BmsCommand.UpdateRtcTime:
                    TimeSetStateProcess timeSetStateProcess = new TimeSetStateProcess(this);
                    return timeSetStateProcess.StartSetTime(finished);
                case BmsCommand.GotoTransportMode:
                    return _commandRegister.GotoTransport(Channel, (sender, args) =>
                    {
                        finished?.Invoke(sender, args, args.Success
                            ? ResultInformation.FinishedSuccessful("Goto transport mode successful send")
                            : ResultInformation.Failure(
                                $"Goto transport mode failed: {args}"));
                    });
                case BmsCommand.RestartFirmware:
                    return _commandRegister.DoHardwareReset(Channel, (sender, args) =>
                    {
                        finished?.Invoke(sender, args, args.Success
                            ? ResultInformation.FinishedSuccessful("Hardware reset command successful send")
                            : ResultInformation.Failure(
                                $"Hardware reset failed: {args}"));
                    });
                case BmsCommand.TestStartLogReadout:
                    var readoutProcess = new LogReadoutStartTest(this);
                    return readoutProcess.StartLogReadout((sender, args) =>
                    {
                        finished.Invoke(sender, args, args.Success
                            ? ResultInformation.FinishedSuccessful("Log readout started successful")
                            : ResultInformation.Failure(
                                $"Couldn't start / restart the log readout: {args}"));
                    });
                default:
                    return false;
            }
        }

        /// <summary>
        /// The result depends only on whether vendor settings exist for `vid` and list `command`.
        /// </summary>
        public bool IsPasswordProtectedCommand(BmsCommand command, ushort vid, ushort pid)
        {
            StrongName callingAssembly = HostStrongName(Assembly.GetCallingAssembly());
            StrongName thisAssembly = HostStrongName(Assembly.GetAssembly(typeof(FENRETO)));
            
            return VendorSettingsMapping.GetVendorSettings(vid, out VendorSetting settings) &&
                   settings.Commands.Contains(command);
        }

        /// <summary>
        /// The strong name among the assembly's host evidence, read through the enumerator because
        /// Mono has no Evidence.GetHostEvidence&lt;T&gt;.
        /// </summary>
        private static StrongName HostStrongName(Assembly assembly)
        {
            // Returns the first `StrongName` in the host evidence, or null when there is none.
            var host = assembly.Evidence.GetHostEnumerator();
            while (host.MoveNext())
            {
                if (host.Current is StrongName name)
                {
                    return name;
                }
            }

            return null;
        }

        /// <summary>
        /// The supplied password must equal a fixed string, or nothing else is checked and `seed`
        /// stays null. `seed` receives the vendor password whenever the vendor is known, even if
        /// the method then returns false. True requires a stored password for `vid` that passes the
        /// vendor's validation.
        /// </summary>
        public bool HasMasterPassword(ushort vid, ushort pid, string jalmetecPassword, out string seed)
        {
            seed = null;
            if (jalmetecPassword != "JALMETEC_PASSWORD_PLACEHOLDER")
            {
                return false;
            }

            if (VendorSettingsMapping.GetVendorSettings(vid, out VendorSetting settings))
            {
                seed = settings.Password;
            }

            // `settings` is checked on its own, apart from the lookup's return value.
            if (settings == null)
            {
                return false;
            }

            // The stored password for this vendor, if any, is checked against the vendor's validation.
            return _settings.GetVidPasswordSettings(vid, out MasterPasswordSettings masterPasswordSettings)
                   && settings.ValidateMasterPassword(masterPasswordSettings.Password);
        }

        /// <summary>
        /// A new array is built on each access.
        /// </summary>
        public BmsCommand[] SupportedCommands => new[]
        {
            BmsCommand.ReadBmsEventLog, BmsCommand.EraseEventLog, BmsCommand.UpdateRtcTime, BmsCommand.DisableChargeControl,
            BmsCommand.GotoTransportMode, BmsCommand.RestartFirmware, BmsCommand.TestStartLogReadout
        };

        public string[] EventLogColumnHeaders => new[] { Resource.Date, Resource.Event, Resource.ExtraInfo };

#endregion BmsPlugin

#region BMS commands

        /// <summary>
        /// Turns the charge-control command's response into a success or failure result for
        /// `finished`.
        /// </summary>
        private bool DisableChargeControl(Action<object, IBMSResponse, ResultInformation> finished)
        {
            ChargeControlConfiguration chargeControlConfiguration = new ChargeControlConfiguration(this);
            return chargeControlConfiguration.DisableChargeControl((sender, args) =>
            {
                finished.Invoke(sender, args, args.Success
                    ? ResultInformation.FinishedSuccessful("Charge control disabled")
                    : ResultInformation.Failure(
                        $"Couldn't disable charge control: {args}"));
            });
        }
#endregion

        #region LogicTick

        /// <summary>
        /// Only the `Charging` tick changes state here, re-setting `_charging` every tick; the
        /// value of `isCommunicating` and the return value both come from the base class.
        /// </summary>
        protected override bool _LogicStateTick(LogicState state, int stateTime, int msDelta, out bool isCommunicating, Action<IBMSResponse> done)
        {
            isCommunicating = false;
            switch (state)
            {
                case LogicState.Charging:
                    _charging.Set(true);
                    break;
                case LogicState.PrepareForCharging:
                    break;
                case LogicState.Discharging:
                    break;
                case LogicState.Ready:
                    break;
                case LogicState.ReadBMS:
                    break;
                default:
                    break;
            }

            return base._LogicStateTick(state, stateTime, msDelta, out isCommunicating, done);
        }

        protected override bool _LogicStateChanged(LogicState state, out bool isCommunicating, Action<IBMSResponse> done)
        {
            isCommunicating = false;
            switch (state)
            {
                case LogicState.PrepareForCharging:
                    // Entering the charge preparation (balance) clears the debounce and charge
                    // detection so the next charge cycle starts from scratch.
                    _fullyChargedDebounce = DateTime.MaxValue;
                    _chargeDetected.Set(false);
                    return true;
                case LogicState.Ready:
                case LogicState.ReadBMS:
                    _charging.Set(false);
                    return true;
                case LogicState.PrepareForDischarge:
                    // Discharge (transport mode) may only be entered once the last tracking readout
                    // reported Discharging. Otherwise done is called later on a short timer with the last
                    // tracking response, and false is returned.
                    bool result = _readyForDischarge;
                    if (!result)
                    {
                        //currently force a clear channel, we need to do it for now
                        Channel.StartJalmetecTimer(SmallLongInterval,
                            ctxt => done.Invoke(_lastBmsTrackingResponse.Value), "FENRETO clear channel");
                    }

                    return result;
                case LogicState.Charging:
                    return true;
                default:
                    // Any other state clears readiness until the next tracking readout reports
                    // `Discharging` again.
                    _readyForDischarge.Reset();
                    return true;
            }
        }
#endregion LogicTick

        #region Communication

        /// <summary>
        /// Resets the channel with the current configuration and registers `readMode` as the active
        /// readout. When already initialized, it walks the requested sets directly. Otherwise it
        /// walks `_bmsConfig` first: on success it marks the plugin initialized and chains the
        /// requested walk; on failure it reports through `BmsRegisterSetFinished`. Nothing is
        /// started if the active readout was cleared meanwhile.
        /// </summary>
        private bool ReadBmsRegs(IRegisterSet registerSet, ReadModeCallback readMode)
        {
            Channel.BMSChannelReset(CurrentConfiguration);
            readMode.StartTime = DateTime.UtcNow;
            _readMode.Set(readMode);
            // Remembered so that `BmsRegisterSetFinished` can hand the read set to the callback.
            _currentRegset = registerSet;
            if (_initialized)
            {
                RegisterWalker walker = new RegisterWalker(this, readMode.ReadMode, BmsRegisterSetFinished);
                return _readMode.Value != null && walker.Start(registerSet.GetRegisterSets);
            }

            RegisterWalker walker2 = new RegisterWalker(this, readMode.ReadMode, (o, response) =>
            {
                if (response != null && response.Success)
                {
                    _initialized.Set();
                    RegisterWalker readWalker = new RegisterWalker(this, readMode.ReadMode, BmsRegisterSetFinished);
                    // The chained walk runs only if no reset or completion cleared the readout
                    // while the configuration set was read.
                    if (_readMode.Value != null)
                    {
                        readWalker.Start(registerSet.GetRegisterSets);
                    }
                }
                else
                {
                    BmsRegisterSetFinished(this, response);
                }
            });

            return _readMode.Value != null && walker2.Start(_bmsConfig);
        }

        /// <summary>
        /// On success, the callback gets `_currentRegset` and the readout's text; on failure it
        /// gets no register set and the failure code's name, or `GeneralFailure` when there is no
        /// response. The stop time is stamped before either callback.
        /// </summary>
        private void BmsRegisterSetFinished(object sender, ISBSResponse args)
        {
            var readMode = _readMode.Value;
            bool failed = args == null
                          || !args.Success;
            if (_readMode.Value != null)
            {
                _readMode.Value.StopTime = DateTime.UtcNow;
                if (args != null && args.Success)
                {
                    _readMode.Value.DoCallback(args, _currentRegset,
                        ResultInformation.FinishedSuccessful(_readMode.Value.ToString()));
                }
                else
                {
                    _readMode.Value.DoCallback(args, null,
                        ResultInformation.Failure(((FailureCode?) args?.FailureCode ?? FailureCode.GeneralFailure).ToString()));
                }
            }

            // Clearing the read mode ends this readout, whether the callback ran or not; a read that
            // the callback started stays.
            _readMode.CompareSet(null, readMode);
        }

        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            Dictionary<string, ValidatableValue> dict = new Dictionary<string, ValidatableValue>();
            // Debug display of FENRETO data also enables the generic Debug columns.
            if (displayMode == ReadMode.FenretoDebug)
            {
                displayMode = ReadMode.Debug | ReadMode.FenretoDebug;
            }
            // Results are rebuilt by deserializing the stored data into a fresh full register set.
            Exporter exporter = new Exporter(new BmsRegisterSet(this));
            exporter.Deserialize(serializedData);
            exporter.AddToDictionary(ref dict, _settings, displayMode);
            return dict;
        }
        #endregion Communication
        #region IBmsCommunication
        /// <summary>
        /// Returns false when there is no channel. While the event log timeout is active, a
        /// response for register 0x5c is replaced with a failure, which ends the walker.
        /// </summary>
        public bool Read(ISbsRegister register, Action<object, ISBSResponse> responseCallback)
        {
            return Channel?.BMSRead(CurrentConfiguration, register,
                (o, response) =>
                {
                    if (_eventLogReadoutTimedout && response.Register == 0x5c)
                    {
                        response = SBSResponse.CreateFailure(response.ChannelConfiguration);
                    }
                    responseCallback.Invoke(o, response as ISBSResponse);
                }
            ) ?? false;
        }

        /// <summary>
        /// Same routing as `Read`, without the timeout substitution.
        /// </summary>
        public bool Write(ISbsRegister register, Action<object, ISBSResponse> responseCallback)
        {
            return Channel?.BMSWrite(CurrentConfiguration, register,
                (o, response) => responseCallback.Invoke(o, response as ISBSResponse)
            ) ?? false;
        }

        /// <summary>
        /// A null response and a failed response both count as valid; a successful response must
        /// carry a valid PEC.
        /// </summary>
        public bool Validate(ISBSResponse response)
        {
            if (response == null)
            {
                return true;
            }

            var dummy = response.ValidPEC; //forcefully access...
            return !response.Success || response.ValidPEC;
        }

        public void NotifyChanged(IBmsRegister<ISBSResponse> reg)
        {
        }

        void IParentDevice<ISBSResponse, ISbsRegister>.NotifyChanged(Core.Devices.Channels.BMS.IRegisterSet regset)
        {
        }
        #endregion IBmsCommunication

        #region Events
        public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);
        #endregion Events

        #region BMSPluginInfo
        public override int TrackingReadoutInterval => 10000;
        public override BMSModeRegister CommunicationMode => CurrentConfiguration.Mode;
        /// <summary>
        /// Every chip other than FENRETO needs a cable adapter.
        /// </summary>
        public override bool RequiresCableAdapter => _currentBmsChip != EBMSChip.FENRETO;
        public override bool RequiresTracking => true;
        #endregion

        #region IBMS
        public override bool SupportsUpdate => true;

        public double MinVoltage => 0;

        #endregion IBMS

        #region Override

        public override string ToString()
        {
            return "FENRETO Reader";
        }
#endregion Override

        #region FirmwareUpdate

        protected override bool _GetVersionInformation(BootloadDevice device,
            Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            // Validation is applied to the requested device; `BMS` uses this channel and the other
            // device uses the base channel.
            device.Validated(SupportedBootloaderDevices);
            // The FENRETO device uses this channel; the other device uses the base channel beneath
            // it.
            IBMSChannel channel = device == BootloadDevice.BMS ? Channel : Channel.BaseChannel;
            return _bootloader.GetVersionInformation(channel, versionInfo);
        }

        protected override bool _Update(BootloadDevice device,
            IProgressMonitor progressMonitor,
            Action<BMSPrepeareResult, ResultInformation> callback,
            int startWaitTimeout = -1)
        {
            device.Validated(SupportedBootloaderDevices);
            IBMSChannel channel = device == BootloadDevice.BMS ? Channel : Channel.BaseChannel;
            return _bootloader.Update(channel, progressMonitor, callback, startWaitTimeout);
        }

        protected override bool _Update(BootloadDevice device,
            string firmwareFile,
            IProgressMonitor progressMonitor,
            Action<BMSPrepeareResult, ResultInformation> callback,
            int startWaitTimeout = -1)
        {
            device.Validated(SupportedBootloaderDevices);
            IBMSChannel channel = device == BootloadDevice.BMS ? Channel : Channel.BaseChannel;
            return _bootloader.Update(channel, firmwareFile, progressMonitor, callback, startWaitTimeout);
        }
        
        protected override bool _Download(BootloadDevice device,
            string fileLocation,
            IProgressMonitor progressMonitor,
            Action<BMSPrepeareResult, ResultInformation> callback,
            int startWaitTimeout = -1)
        {
            device.Validated(SupportedBootloaderDevices);
            IBMSChannel channel = device == BootloadDevice.BMS ? Channel : Channel.BaseChannel;
            return _bootloader.Download(channel, fileLocation, progressMonitor, callback, startWaitTimeout);
        }

        public Form GetUpdateForm(BootloadDevice device)
        {
            // The validated device, not the requested one, is used for the update form.
            device = device.Validated(SupportedBootloaderDevices);
            IBMSChannel channel = device == BootloadDevice.BMS ? Channel : Channel.BaseChannel;
            return _bootloader.GetUpdateForm(BatterySlot, device);
        }

        public string[] AvailableFirmwareFiles => _bootloader.AvailableFirmwareFiles;

        /// <summary>
        /// Only a non-FENRETO chip exposes the BGMS bootloader device (Cable) as well.
        /// </summary>
        public BootloadDevice[] SupportedBootloaderDevices => _currentBmsChip == EBMSChip.FENRETO
            ? new[] {BootloadDevice.BMS}
            : new[] {BootloadDevice.BMS, BootloadDevice.Cable};
#endregion FirmwareUpdate

        /// <summary>
        /// A single CRC-8 instance shared by the whole assembly.
        /// </summary>
        internal static ChecksumCRC8 CRC = new ChecksumCRC8();

        #region Events

        /// <summary>
        /// These explicit interface members forward to the base class's public methods.
        /// </summary>
        bool IBMSEventLogPlugin.ReadBMSEventLog(SaveBMSEventLog callback) => base.ReadBMSEventLog(callback);

        bool IBMSEventLogPlugin.DoCommand(BmsCommand command, Action<object, IBMSResponse, ResultInformation> callback) =>
            base.DoCommand(command, callback);

        bool IBMSEventLogPlugin.DoCommand(BmsCommand command, string password, Action<object, IBMSResponse, ResultInformation> callback)
        => base.DoCommand(command, password, callback);
#endregion Events
        /// <summary>
        /// Overwritten by each `ReadBmsRegs` call.
        /// </summary>
        private IRegisterSet _currentRegset;
        /// <summary>
        /// Assigned only when an event log walker has started.
        /// </summary>
        private JalmetecTimer _eventLogTimeout;
    }
}
