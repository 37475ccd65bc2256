using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.CableUnlocker.BatteryInterfaces;
using BelnoRo.CableUnlocker.BatteryInterfaces.FENRETO;
using BelnoRo.CableUnlocker.BatteryInterfaces.Bosch;
using BelnoRo.CableUnlocker.ChannelWrappers;
using BelnoRo.CableUnlocker.ChannelWrappers.CAN;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.CableUnlocker.StateProcesses;
using BelnoRo.CableUnlocker.UI;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Plugins;
using BelnoRo.BMS.FirmwareUpdateLibrary;

namespace BelnoRo.CableUnlocker
{
    public class DeviceUnlocker : IChannel, IParentDevice, IParentDevice<ISBSResponse, ISbsRegister>, ICableUnlocker, IBMSClient
    {
        public const int DefaultTimeoutTime = 1000;

        public string Name => "BMS Cable";
        public string SettingsGUID => Utils.GetAssemblyGuid();
        public string Description => "Library which Library for allowing firmware updates over the BMS channel of the BA tester";
        public string Author => "Contoso Devices";
        public string Version => Utils.GetAssemblyVersion();


        internal readonly CableAdapterRegisterSet Registers;
        internal readonly DataChannelWrapper DataChannel;
        internal UInt16Register SystemClockConfiguration;
        internal UInt16Register ForceConnectorDetect;

        internal static readonly BMSChannelConfiguration CommConfig = new BMSChannelConfiguration
        {
            Address = 84,
            InternalNackRetryCount = 5,
            Mode = BMSModeRegister.Mode_53Kbit,
            SoftwareExtension = BMSExtensionMode.Legacy,
        };

        internal static readonly ChecksumCRC8 CRC = new ChecksumCRC8(7);

        private ushort _clearCounter;
        private ushort _previousResetCount;

        /// <summary>
        /// Swallows SemaphoreFullException, so releasing a claim that is not held is silent. Every
        /// successful ClaimLibrary must be matched by exactly one release, either in a completion
        /// callback or through ReturnStartInfo.
        /// </summary>
        private void ReleaseLibrary()
        {
            try
            {
                Channel?.ReleaseChannel(this);
            }
            catch (SemaphoreFullException)
            {
            }
            catch (Exception ex)
            {
                _channel.Log(Source.CableUnlocker, ex, "failed to release");
            }
        }

        /// <summary>
        /// Returns true only when a channel exists and grants the claim. A claim that throws or is
        /// refused gives false, and callers then start no communication.
        /// </summary>
        private bool ClaimLibrary(int timeout)
        {
            try
            {
                return Channel?.ClaimChannel(this) == true;
            }
            catch (SemaphoreFullException)
            {
            }
            catch (Exception ex)
            {
                _channel.Log(Source.CableUnlocker, ex, "failed to claim");
            }

            return false;
        }

        /// <summary>
        /// Uses the last channel handed in by a public entry point, and falls back to the battery
        /// slot's device channel when none has been set. It can still be null when the slot's
        /// channel is not an IBMSChannel.
        /// </summary>
        internal IBMSChannel Channel
        {
            get
            {
                return _channel
                    ?? (BatterySlot.DeviceChannel as IBMSChannel)
                    ;
            }

            set { _channel = value; }
        }

        public IBMSChannel BMSChannel => _channelWrapper;
        internal IBatterySlotBase BatterySlot { get; }
        
        private IBMSChannel _channel;
        private IBMSChannel _channelWrapper;
        private readonly AtomicEnum<CanConnectorType> _connector = new AtomicEnum<CanConnectorType>(CanConnectorType.ConnectorType_NotConnected);
        private readonly AtomicObject<IOperatorQuestion> _updateFirmwareDialog = new AtomicObject<IOperatorQuestion>();
        private readonly AtomicObject<GenericBattery> _batteryBase = new AtomicObject<GenericBattery>();
        private readonly AtomicBool _unlocked = new AtomicBool();
        // the library claims the channel itself, which CheckUpdate hands back to it for the update
        private readonly Bootloader _bootloader = new Bootloader(false);

        public DeviceUnlocker(IBatterySlotBase batterySlot)
        {
            Registers = new CableAdapterRegisterSet(this);
            DataChannel = new DataChannelWrapper(this);
            SystemClockConfiguration = new UInt16Register(this, RegisterSets.Registers.DisableHsiTrimming);
            ForceConnectorDetect = new UInt16Register(this, RegisterSets.Registers.ForceConnectorDetect);
            BatterySlot = batterySlot;
        }

        /// <summary>
        /// Releases the claim only when the process failed to start. If it started, its completion
        /// callback owns the release, so releasing here as well would free the claim early.
        /// </summary>
        private bool ReturnStartInfo(bool started)
        {
            if (!started)
            {
                ReleaseLibrary();
            }

            return started;
        }

        public bool GetVersionInformation(IBMSChannel channel, Action<object, IFirmwareInformation> versionInfo)
        {
            if (!ClaimLibrary(0))
            {
                return false;
            }

            Channel = channel;

            // The claim is released before the caller is told, so the caller's callback can start
            // a new claimed operation.
            var process = new GetFirmwareVersions(this, (o, information) =>
            {
                ReleaseLibrary();
                versionInfo(o, information);
            });
            return ReturnStartInfo(process.Start());

        }

        public bool Unlock(IBMSChannel channel, Action<CableUnlockInformation> callback)
        {
            if (channel == null)
            {
                return false;
            }

            if (!ClaimLibrary(DefaultTimeoutTime))
            {
                return false;
            }

            Channel = channel;

            // HSI calibration runs first, and the unlock is started only from its callback. The
            // claim is held across both processes and released in exactly one of the two branches.
            var process = new CalibrateHsi(this, (resp, status) =>
            {
                // This reports failure without unlocking only when a real register answered, the
                // failure is not GeneralFailure, and the HSI reply is usable (or the buffer overran), and
                // then the response failed or the clock is not stable. Every other outcome goes on
                // to the unlock attempt.
                if (resp.Register != -1
                    && resp.FailureCode != FailureCode.GeneralFailure
                    && (resp.FailureCode == FailureCode.Overrun || Registers.HsiStatus.IsValidHsiResponse)
                    && (!resp.Success || !status.Stable))
                {
                    ReleaseLibrary();
                    callback(new CableUnlockInformation(false, this, resp));

                }
                else
                {
                    var process2 = new Unlock(this, null, result =>
                    {
                        ProcessUnlockInformation(result, true);
                        ReleaseLibrary();
                        callback(result);
                    });

                    // If the unlock fails to start, ReturnStartInfo releases the claim and the
                    // caller's callback is never invoked.
                    ReturnStartInfo(process2.Start());
                }
            });


            return ReturnStartInfo(process.Start());

        }

        public bool PollState(IBMSChannel channel, Action<CableUnlockInformation> callback)
        {
            // Polling is refused until an unlock has succeeded. A failed poll clears _unlocked, so
            // polling stops after the connection is lost.
            if (channel == null || !_unlocked)
            {
                return false;
            }

            Channel = channel;

            return PollState(callback);
        }

        private bool PollState(Action<CableUnlockInformation> callback)
        {
            if (!ClaimLibrary(DefaultTimeoutTime))
            {
                return false;
            }

            var process = new PollState(this, null, result =>
            {
                ProcessUnlockInformation(result);
                ReleaseLibrary();
                callback(result);
            });

            return ReturnStartInfo(process.Start());
        }

        internal CableUnlockInformation LastCableInfo { get; private set; }

        /// <summary>
        /// While an update question is open, or when proposeUpdate is set, CheckUpdate may take
        /// over the response. When it returns true, none of the state below is updated for this
        /// response.
        /// </summary>
        private void ProcessUnlockInformation(CableUnlockInformation info, bool proposeUpdate = false, bool forceError = false)
        {
            if (proposeUpdate || _updateFirmwareDialog.Value is IOperatorQuestion)
            {
                if (CheckUpdate(info)) { return; }
            }

            if (!info.Success)
            {
                // While the slot is busy, a failed response is only logged and the unlocked state
                // is kept, so one dropped reply does not abort a running test. The forceError
                // flag, used by Lock, bypasses this and always tears the state down.
                if (!forceError && BatterySlot.IsBusy)
                {
                    if (LastCableInfo != null)
                    {
                        Channel.LogWarning(Source.CableUnlocker, "Failed to communicate with the cable adapter");
                    }

                    return;
                }

                _unlocked.Reset();
                FirmwareInformation = null;
                Registers.AnalogData.Reset();
                Registers.HsiStatus.Reset();
                Registers.CanStatus.Reset();

                // The warning is logged only when a previous response had succeeded, so repeated
                // failures while disconnected do not flood the log.
                if (LastCableInfo != null)
                {
                    Channel.LogWarning(Source.CableUnlocker, "Lost connection to adapter cable");
                }

                // This runs before LastCableInfo is cleared and drops the battery interface, so
                // LogicStateChange and LogicStateTick simply return Advance afterwards.
                ConnectorChanged(Channel, CanConnectorType.ConnectorType_NotConnected);
                LastCableInfo = null;
                _updateFirmwareDialog.Reset()?.Close();
                return;
            }

            LastCableInfo = info;
            // The reset count is logged once per change and then remembered, so it is not reported
            // again until it changes.
            if (CanStatus.ResetCount != _previousResetCount)
            {
                Channel.LogWarning(Source.CableUnlocker, $"Unlock reset count changed from {_previousResetCount} to {CanStatus.ResetCount} in {CanStatus}");
                _previousResetCount = CanStatus.ResetCount;
            }

            // _clearCounter tracks how many clears have been sent. Each successful response sends
            // one clear and increments it below, so the next reported ClearCount is expected to be
            // one higher. For example, after three clears the expected value is 3. A mismatch is
            // logged and the counter resynchronises to the reported value.
            if (CanStatus.ClearCount != _clearCounter)
            {
                Channel.LogWarning(Source.CableUnlocker, $"CAN unexpected clear counter (got: {CanStatus.ClearCount} expect: {_clearCounter})");
                _clearCounter = CanStatus.ClearCount;
            }

            ConnectorChanged(Channel, info.CanStatus.CableConnectorType);
            Registers.CanStatus.SendClear(5);
            _clearCounter++;

            // The null-conditional comparison is false when no firmware information is known. Only
            // versions below 28 that report no connector get a connector detection forced.
            if (FirmwareInformation?.FirmwareVersion < 28 && (info.CanStatus.CableConnectorType == CanConnectorType.ConnectorType_NotConnected))
            {
                ((ICableUnlocker)this).ForceConnectorDetect((obj, args) => { });
            }

            _unlocked.Set();
        }

        /// <summary>
        /// Returns true when this response was consumed by the update flow. That happens when a
        /// question was just raised, when the operator declined, or while the question is still
        /// unanswered.
        /// </summary>
        private bool CheckUpdate(CableUnlockInformation info)
        {
            if (info.FirmwareInformation == null)
            {
                return false;
            }

            var fw = info.FirmwareInformation as FirmwareInformation;
            if (fw == null)
            {
                return false;
            }

            // A failed response is only considered when the BMS is in SlaveControl.
            if (!info.Success && fw.BMSState != BMSStates.SlaveControl)
            {
                return false;
            }

            // Only one question is raised at a time. Later responses reach the GetResult check
            // below until the operator answers.
            if (fw.HasUpdate && fw.CanAutoUpdate && _updateFirmwareDialog.Value == null)
            {
                _updateFirmwareDialog.Set(BatterySlot.AskOperatorQuestion("Update Cable", $"Cable version: {FirmwareInformation.FirmwareVersion} can be updated to: {fw.GetLatestFirmware}.\r\n\r\nThis will approximaly 1 minute. Update now?", MessageBoxButtons.YesNo));
                return true;
            }

            if (_updateFirmwareDialog.Value != null && _updateFirmwareDialog.Value.GetResult(out var result))
            {
                _updateFirmwareDialog.Reset()?.Close();
                if (result != DialogResult.Yes)
                {
                    return true;
                }

                // Locks the cable first, which also tears down the cached unlock state through
                // ProcessUnlockInformation with forceError set. Then the channel is handed back so
                // the bootloader can use the same channel for the update.
                Lock(args => { });

                Channel.ReleaseChannel(this);

                // Firmware newer than 14 uses the Update overload without an explicit image.
                // Version 14 and older are given fw.GetLatestFirmware directly.
                if (fw.FirmwareVersion > 14)
                {
                    _bootloader.Update(_channel, BatterySlot.CreateProgressMonitor("Update Cable Firmware"), (result1, information) =>
                    {
                        BatterySlot.AskOperatorQuestion("Update Finished", "Update finished with status: " + information.Message, MessageBoxButtons.OK);
                    });
                }
                else
                {
                    _bootloader.Update(_channel, fw.GetLatestFirmware, BatterySlot.CreateProgressMonitor("Update Cable Firmware"), (result1, information) =>
                    {
                        BatterySlot.AskOperatorQuestion("Update Finished", "Update finished with status: " + information.Message, MessageBoxButtons.OK);
                    });
                }
            }

            // Returns true only while a question remains open; after an answer is processed the
            // field has been reset and this returns false.
            return _updateFirmwareDialog.Value != null;
        }


        /// <summary>
        /// Battery handling is rebuilt only when the detected connector actually changes, so a
        /// repeated report keeps the existing interface object.
        /// </summary>
        private void ConnectorChanged(IBMSChannel channel, CanConnectorType connector)
        {
            if (_connector == connector)
            {
                return;
            }

            // The new connector must be stored before wrapping, because _WrapCommunication picks
            // the wrapper from _connector.
            _connector.Set(connector);
            _channelWrapper = _WrapCommunication(channel);

            switch (connector)
            {
                case CanConnectorType.ConnectorType_BoschClassic:
                    _batteryBase.Set(new BoschClassic(this, _channelWrapper));
                    break;
                case CanConnectorType.ConnectorType_BoschActive:
                    _batteryBase.Set(new BoschActive(this, _channelWrapper));
                    break;
                case CanConnectorType.ConnectorType_FENRETO:
                    _batteryBase.Set(new BatteryInterfaces.FENRETO.FENRETO(this, _channelWrapper));
                    break;
                case CanConnectorType.ConnectorType_NotConnected:
                    _batteryBase.Reset();
                    break;
                default:
                    _batteryBase.Set(new GenericBattery(this, _channelWrapper));
                    break;
            }
        }

        /// <summary>
        /// Only FENRETO connectors get a CanRegisterReaderChannel. Other connectors use the raw
        /// channel, and a null channel gives null.
        /// </summary>
        private IBMSChannel _WrapCommunication(IBMSChannel channel)
        {
            if (channel == null)
            {
                return null;
            }

            if (_connector.Value == CanConnectorType.ConnectorType_FENRETO)
            {
                return new CanRegisterReaderChannel(this, channel);
            }

            return channel;
        }

        public ChangeResponse LogicStateChange(LogicState state, EventHandler<CableAdapterEventArgs> callback)
        {
            // Returns Advance without touching the cable when no battery interface exists, the
            // cable is locked, or the state already matches the cable's reported state.
            if (_batteryBase.Value == null || !_unlocked || state == LogicState)
            {
                return ChangeResponse.Advance;
            }

            // Uses a zero timeout and returns Prospone when the claim is unavailable, so the
            // caller retries on a later tick instead of blocking.
            if (!ClaimLibrary(0))
            {
                return ChangeResponse.Prospone;
            }

            var ret = _batteryBase.Value.LogicStateChange(state, (obj, args) =>
            {
                ReleaseLibrary();
                callback.Invoke(this, args);
                // After a state change the cable is polled again so the cached status reflects the
                // new state. This happens after the release above, because PollState claims again.
                PollState(info => { });
            });

            // Only CommStarted means the callback will run and release the claim. Every other
            // result is released here.
            if (ret != ChangeResponse.CommStarted)
            {
                ReleaseLibrary();
            }

            return ret;
        }

        public ChangeResponse LogicStateTick(LogicState state, int msStateTime, int msDelta, EventHandler<CableAdapterEventArgs> callback)
        {
            if (_batteryBase.Value == null || !_unlocked)
            {
                return ChangeResponse.Advance;
            }

            if (!ClaimLibrary(0))
            {
                return ChangeResponse.Prospone;
            }

            var ret = _batteryBase.Value.LogicStateTick(state, msStateTime, msDelta, (obj, args) =>
            {
                ReleaseLibrary();
                callback.Invoke(this, args);
            });

            if (ret != ChangeResponse.CommStarted)
            {
                ReleaseLibrary();
            }

            return ret;
        }

        public override string ToString()
        {
            return "Cable Adapter";
        }

        public Form GetUnlockForm()
        {
            return new UpdateSelectionUI(this);
        }

        public bool ResetState()
        {
            return true;
        }

        public BMSChannelConfiguration ChannelConfiguration => CommConfig;

        /// <summary>
        /// Returns an empty array rather than null when no battery interface is active.
        /// </summary>
        public object[] InterfaceObjects => _batteryBase.Value?.Objects ?? new object[] { };

        public string BmsPluginState { get; private set; }

        public bool Read(ISbsRegister register, Action<object, ISBSResponse> responseCallback)
        {
            return Channel?.BMSRead(CommConfig, register, (o, response) => responseCallback(o, response as ISBSResponse)) == true;
        }

        public bool Write(ISbsRegister register, Action<object, ISBSResponse> responseCallback)
        {
            return Channel?.BMSWrite(CommConfig, register, (o, response) => responseCallback(o, response as ISBSResponse)) == true;
        }

        /// <summary>
        /// A null response is treated as valid, and so is a failed one. Only a successful response
        /// must carry a valid PEC.
        /// </summary>
        public bool Validate(ISBSResponse response)
        {
            if (response == null)
                return true;

            var pec = response.ValidPEC;
            return !response.Success || response.ValidPEC;
        }

        public void NotifyChanged(IBmsRegister<ISBSResponse> reg)
        {
            if (reg is CanStatusRegister crs)
            {
                Channel?.LogWarning(Source.CableUnlocker, crs.CanStatus.ToString());
            }
            else if (reg is HsiStatusRegister hsr)
            {
                Channel?.LogWarning(Source.CableUnlocker, hsr.HsiStatus.ToString());
            }
        }

        /// <summary>
        /// Firmware information is rebuilt whenever the unlock register set reports a change.
        /// </summary>
        public void NotifyChanged(IRegisterSet regset)
        {
            if (regset is UnlockRegisterSet ur)
            {
                FirmwareInformation = new FirmwareInformation(ur);
            }
        }

        public IDevice Parent => Channel?.Parent;

        public Channel ID => Channel?.ID ?? Core.LowLevelInterface.Channel.None;
        /// <summary>
        /// Shows the first four bytes of the device ID as hexadecimal. The ID part is empty when no
        /// cable information has been received.
        /// </summary>
        public string FullName => Name + " (" + LastCableInfo?.FirmwareInformation?.DeviceID.Take(4).ToAsciiArray("", "X2") + ": " + ChannelString + ")";
        public string ChannelString => Channel?.ChannelString ?? "(Channel Unknown)";
        public JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name)
        {
            return StartJalmetecTimer(dueTime, -1, callback, name);
        }
        public JalmetecTimer StartJalmetecTimer(int dueTime, int period, TimerCallback callback, string name)
        {
            return Channel?.StartJalmetecTimer(dueTime, period, callback, name);
        }
        public JalmetecThread StartJalmetecThread(Action<JalmetecThread> run, string name)
        {
            return Channel?.StartJalmetecThread(run, name);
        }

        #region v2 Functions

        public IFirmwareInformation FirmwareInformation { get; private set; }
        /// <summary>
        /// This always reports success built from the channel configuration, independent of
        /// LastCableInfo.
        /// </summary>
        public CableUnlockInformation LastCableInformation => new CableUnlockInformation(true, this, BMSResponse.CreateSuccess(ChannelConfiguration));
        #endregion
        #region Extended Functions

        public HsiStatus HsiStatus => Registers.HsiStatus;
        public CanStatus CanStatus => Registers.CanStatus;
        public LogicState LogicState => Registers.CanStatus.CanStatus.LogicState;
        public AnalogDataStatus AnalogStatus => Registers.AnalogData;

        internal GenericBattery BatteryInterface => _batteryBase.Value;
        public bool Unlocked => (_unlocked);
        public bool BlockAutoCloseOnFinish => _batteryBase.Value?.BlockAutoCloseOnFinish ?? false;

        /// <summary>
        /// Goes through DoPrivateAction, so the claim is released in the completion callback, or
        /// immediately if sending fails.
        /// </summary>
        bool ICableUnlocker.SendCommand(int command, EventHandler<CableAdapterEventArgs> callback)
        {
            return
                DoPrivateAction(() =>
                    InternalSendCommand(command,
                        (obj, args) =>
                        {
                            ReleaseLibrary();
                            callback?.Invoke(this, args);
                        }));
        }

        /// <summary>
        /// The command is truncated to a byte before being cast to Commands. For example, 0x105 is
        /// sent as 0x05.
        /// </summary>
        internal bool InternalSendCommand(int command, EventHandler<CableAdapterEventArgs> callback)
        {
            return
                DataChannel.Settings.SendCommand((Commands) (byte) command,
                    args => callback?.Invoke(this, CableAdapterEventArgs.Create(args)));
        }

        public bool Lock(Action<CableAdapterEventArgs> callback)
        {
            if (!ClaimLibrary(DefaultTimeoutTime))
            {
                return false;
            }

            // The cached unlocked state is cleared before the lock is sent, with forceError set,
            // so it is dropped even while the slot is busy.
            ProcessUnlockInformation(new CableUnlockInformation(false, this, BMSResponse.CreateFailure(ChannelConfiguration)), false, true);

            var process = new StateProcesses.Lock(this,
                result =>
                {
                    ReleaseLibrary();
                    callback(CableAdapterEventArgs.Create(result));
                });

            return ReturnStartInfo(process.Start());
        }

        bool ICableUnlocker.Initialize(EventHandler<CableAdapterEventArgs> callback)
        {
            throw new NotSupportedException();
        }

        bool ICableUnlocker.Authenticate(EventHandler<CableAdapterEventArgs> callback)
        {
            throw new NotSupportedException();
        }

        bool ICableUnlocker.ResetBus(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.ResetBus,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.SetBatteryOutputLow(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.SetBatteryLow,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.SetBatteryOutputHigh(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.SetBatteryHigh,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.GotoBootloader(EventHandler<CableAdapterEventArgs> callback)
        {
            return
                DoPrivateAction(() =>
                    Registers.BootloaderControl.GotoBootloader(
                        (o, response) =>
                        {
                            ReleaseLibrary();
                            callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                        }));
        }

        bool ICableUnlocker.ResetFifo(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.ResetFifo,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.ForceConnectorDetect(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => ForceConnectorDetect.Write(0x4321,
                (o, response) =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.PulseBatteryOutput(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.PulseBattery,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.SetDischargeMode(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.SetDischargeMode,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.SetChargeMode(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => DataChannel.Settings.SendCommand(Commands.SetChargeMode,
                response =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.ReadInterface(EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => InternalReadInterface((obj, resp) =>
            {
                ReleaseLibrary();
                callback?.Invoke(this, resp);
            }));
        }

        internal bool InternalReadInterface(EventHandler<CableAdapterEventArgs> callback)
        {
            return DataChannel.RecvData.Read((obj, resp) => callback?.Invoke(this, CableAdapterEventArgs.Create(resp)));
        }

        bool ICableUnlocker.WriteInterface(byte[] data, EventHandler<CableAdapterEventArgs> callback)
        {
            return
                DoPrivateAction(() =>
                    InternalWriteInterface(data,
                        (obj, resp) =>
                        {
                            ReleaseLibrary();
                            callback?.Invoke(this, resp);
                        }));
        }


        internal bool InternalWriteInterface(byte[] data, EventHandler<CableAdapterEventArgs> callback)
        {
            return DataChannel.SendData.Write(data, (obj, resp) => callback?.Invoke(this, CableAdapterEventArgs.Create(resp)));
        }


        bool ICableUnlocker.DisableHsiTrimming(bool forceDefault, EventHandler<CableAdapterEventArgs> callback)
        {
            ushort data = forceDefault ? (ushort) 0x1234 : (ushort) 0x4321;
            return DoPrivateAction(() => SystemClockConfiguration.Write(data,
                (o, response) =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.SelectClockSource(ClockSourceSelection clock, EventHandler<CableAdapterEventArgs> callback)
        {
            var data = (ushort) clock;
            return DoPrivateAction(() => SystemClockConfiguration.Write(data,
                (o, response) =>
                {
                    ReleaseLibrary();
                    callback?.Invoke(this, CableAdapterEventArgs.Create(response));
                }));
        }

        bool ICableUnlocker.SelectGpioOutputSpeed(GpioSpeedSelection speed, EventHandler<CableAdapterEventArgs> callback)
        {
            var data = (ushort) speed;
            return DoPrivateAction(() => SystemClockConfiguration.Write(data, (o, response) =>
            {
                ReleaseLibrary();
                callback?.Invoke(this, CableAdapterEventArgs.Create(response));
            }));
        }

        bool ICableUnlocker.SetHsiConfiguration(ushort setpoint, ushort tolerance, EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => Registers.HsiStatus.UpdateConfiguration(setpoint, tolerance, (o, response) =>
            {
                ReleaseLibrary();
                callback?.Invoke(this, CableAdapterEventArgs.Create(response));
            }));
        }

        bool ICableUnlocker.GetInterfaceObject(int stats, EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => InternalGetInterfaceObject(stats, (o, response) =>
            {
                ReleaseLibrary();
                callback?.Invoke(this, response);
            }));
        }

        /// <summary>
        /// An index at or above the number of interface objects returns false without sending
        /// anything.
        /// </summary>
        internal bool InternalGetInterfaceObject(int stats, EventHandler<CableAdapterEventArgs> callback)
        {
            if (stats >= Registers.InterfaceObjects.Length)
            {
                return false;
            }

            return Registers.InterfaceObjects[stats].Read((o, response) => callback?.Invoke(this, CableAdapterEventArgs.Create(response)));
        }

        bool ICableUnlocker.SetInterfaceObject(int stats, byte[] data, EventHandler<CableAdapterEventArgs> callback)
        {
            return DoPrivateAction(() => InternalSetInterfaceObject(stats, data, (o, response) =>
            {
                ReleaseLibrary();
                callback?.Invoke(this, response);
            }));
        }

        internal bool InternalSetInterfaceObject(int stats, byte[] data, EventHandler<CableAdapterEventArgs> callback)
        {
            if (stats >= Registers.InterfaceObjects.Length)
            {
                return false;
            }

            return Registers.InterfaceObjects[stats].Write(data, (o, response) => callback?.Invoke(this, CableAdapterEventArgs.Create(response)));
        }


        /// <summary>
        /// Claims with the default timeout, runs the action, and releases at once if the action
        /// reports it did not start. On success the action's callback must release the claim.
        /// </summary>
        private bool DoPrivateAction(Func<bool> action)
        {
            if (!ClaimLibrary(DefaultTimeoutTime))
            {
                return false;
            }

            return ReturnStartInfo(action());
        }

        #endregion
    }
}
