/*
 * Drives one inverter over a shared communication channel, switching between a bootloader mode and
 * an application mode. In bootloader mode, incoming packets are queued and consumed byte by byte
 * through GetChar/Read, so the Bootloader can check and reflash the bootloader and application
 * images. In application mode, the same packets are joined into CR-terminated ASCII replies and
 * passed on as status, version or debug responses. Authenticate starts a background programming
 * pass, then a status query, then a version query, and reports a single AuthenticationResult. The
 * _inApplication flag decides how data is routed, and it must be true before any application
 * command is sent.
 */
namespace BelnoRo.Devices.Inverters.Versions.V3 {
    using Bootloaders.V2;
    using Bootloaders.V2.Responses;

    using Core;
    using Core.Atomics;
    using Core.Communication;
    using Core.Devices;
    using Core.Devices.Channels;
    using Core.Devices.Drivers;
    using Core.GUI;
    using Core.Logging;
    using Core.LowLevelInterface;

    using Text;

    using Responses;

    using System;
    using System.Collections.Concurrent;
    using System.Text;
    using System.Threading;
    using System.Linq;
    using System.IO;

    /// <summary>
    /// Implements both the device-facing inverter commands and the byte-level ICommunication used
    /// by the Bootloader it owns, which is constructed with this instance as its transport.
    /// </summary>
    internal class Inverter : IInverter, ICommunication {
        /// <summary>
        /// The critical temperature minus spacing is the temperature where
        /// an alarm will be fired when temperature is higher than our minus spacing.
        /// </summary>
        private const int CriticalTemperatureSpacing = 5;

        /// <summary>
        /// Both events start with empty handlers, so they can be raised without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event Action<string> CommandSend = b => {};
        public event Action<string> ValidationError = b => { };

        /// <summary>
        /// if an extra message is available
        /// </summary>
        private byte[] _pendingData;

        /// <summary>
        /// Set when the firmware must be rewritten regardless of the version found. While it is
        /// set, TryProgramDevice keeps retrying Initialize, and UpdateApplication always
        /// reprograms; UpdateApplication clears it once programming begins.
        /// </summary>
        private bool _forceUpdate;

        /// <summary>
        /// if we are in application mode or not
        /// </summary>
        private bool _inApplication;

        /// <summary>
        /// The background thread running the current programming pass; a new pass suspends it if it
        /// is still alive.
        /// </summary>
        private JalmetecThread _updateThread;

        /// <summary>
        /// Holds the last message raised through ValidationError, so that an identical message is
        /// not raised twice in a row; Offline and Online clear it.
        /// </summary>
        private string _lastValidationError;

        public event Action<InverterResponse> ResponseReceived = b => { };

        /// <summary>
        /// This field is only to store what the last command was, this is only to give more specific error messages when there are invalid response values.
        /// </summary>
        private string _lastCommand;

        private readonly Bootloader _bootloader;

        /// <summary>
        /// The pending Authenticate callback. SendValidationResult invokes it once and then
        /// replaces it with a no-op.
        /// </summary>
        private Action<AuthenticationResult> _inverterValidated = b => {};

        /// <summary>
        /// Packets received while in bootloader mode, queued here by ProcessData and taken by
        /// GetChar.
        /// </summary>
        private readonly BlockingCollection<byte[]> _dischargerData = new BlockingCollection<byte[]>();

        private readonly InverterCommunication _comm;

        /// <summary>
        /// Which channel currently owns this inverter; Channel.None means free, as read by IsUsed
        /// and IsFree.
        /// </summary>
        private readonly AtomicEnum<Channel> _usedChannel = new AtomicEnum<Channel>(Channel.None);

        /// <summary>
        /// An auto-reset event used as a handshake between the update routines and the progress
        /// monitor grant. Each WaitOne consumes one Set.
        /// </summary>
        private readonly AutoResetEvent _awaitMonitor = new AutoResetEvent(false);

        /// <summary>
        /// The last valid parsed status, used to detect changes in reset and error fields. It is
        /// cleared when a reset is detected, so the next status is logged as the first one.
        /// </summary>
        private DischargeStatus _lastStatus;

        /// <summary>
        /// Written by the AwaitMonitor callback, which may run on another thread, and read by the
        /// update routines after the event fires.
        /// </summary>
        private volatile IProgressMonitor _updateMonitor;

        /// <summary>
        /// This one is used as stream through data-recieve-pool.
        /// </summary>
        private byte[] _lastBlock;

        /// <summary>
        /// This field stores where we are on the last received block.
        /// </summary>
        private int _blockOffset;

        /// <summary>
        /// Initializes a new instance of the <see cref="Inverter"/> class.
        /// </summary>
        /// <param name="comm">The comm.</param>
        /// <exception cref="System.ArgumentNullException">comm</exception>
        public Inverter(InverterCommunication comm) {
            if(comm == null) {
                throw new ArgumentNullException(nameof(comm));
            }

            this._comm = comm;
            // Starting as online makes the first Online() call a no-op; authentication has to be
            // started explicitly through Authenticate.
            this.IsOnline = true;
            this._usedChannel.Set(Channel.None);

            Logger.Debug(Source.BootloaderCommunication, "Create new inverter instance");

            // The application follows the bootloader directly: 0x08000000 + 0x1000 = 0x08001000,
            // and 0x08001000 + 0xE800 = 0x0800F800, which is where the one-page (0x800) EEPROM
            // region starts.
            this._bootloader = new Bootloader(this) {
                FlashLayout = new FlashLayout {
                    BootloaderStartAddress = 0x08000000,
                    BootloaderLength = 0x1000,
                    ApplicationStartAddress = 0x08001000,
                    ApplicationLength = 0xE800,
                    PageSize = 0x800,
                    EepromStartAddress = 0x0800F800,
                    EepromLength = 0x800,
                }
            };
        }

        /// <summary>
        /// Idempotent. It drops the cached version and checksum, leaves application mode and
        /// notifies the interface with a null version.
        /// </summary>
        public void Offline() {
            if(!IsOnline) {
                return;
            }

            this.IsOnline = false;
            this._inApplication = false;
            this.Version = null;
            this.Checksum = 0;
            this._lastValidationError = null;

            this._comm.Iface.VersionChanged(null);
        }

        /// <summary>
        /// Re-authenticates with whatever callback is stored; once an earlier result has been
        /// delivered, that callback is the no-op left by SendValidationResult.
        /// </summary>
        public void Online() {
            if(IsOnline) {
                return;
            }

            this.IsOnline = true;
            this._lastValidationError = null;

            this.Authenticate(this._inverterValidated);
        }

        /// <summary>
        /// Claim and Release are mirror calls on _usedChannel, with the argument order of channel
        /// and Channel.None swapped; their result is whatever AtomicEnum.Set returns.
        /// </summary>
        public bool ClaimDischarger(Channel channel) {
            return this._usedChannel.Set(channel, Channel.None);
        }

        public bool ReleaseDischarger(Channel channel) {
            return this._usedChannel.Set(Channel.None, channel);
        }

        #region ICommunication Implementation

        /// <summary>
        /// Routes one incoming packet. In bootloader mode it queues the raw bytes. In application
        /// mode it either detects a reset or frames and dispatches one ASCII reply.
        /// </summary>
        public void ProcessData(InverterDataPacket packet) {
            var data = packet.Data;

            // Empty packets are not queued, so GetChar never receives a zero-length block from
            // this path.
            if(!this._inApplication) {
                if (data.Length != 0) {
                    this._dischargerData.Add(data);
                }
                return;
            }

            // An Ack or Nack byte in application mode means the bootloader is answering, so the
            // inverter has restarted. The open request is dropped, the last status is logged, and
            // authentication is run again.
            if(this._inApplication && (data[0] == ResponseCode.Ack.GetByte() || data[0] == ResponseCode.Nack.GetByte())) {
                if(this._comm.WaitingResponse) {
                    this._comm.DropRequest(true);
                }
                var forceAuth = this._inApplication;
                this._inApplication = false;

                this._comm.Device.LogWarning(Source.BootloaderCommunication, $"the inverter has reset due to an unknown cause: {this._lastStatus}");
                this._lastStatus = null;

                if(forceAuth) {
                    this.Authenticate(this._inverterValidated);
                }
                return;
            }

            string skippedData = null;

            try {
                // Bytes left over after the previous CR are put in front of the new packet, so
                // replies split across packets are joined back together.
                if(this._pendingData != null) {
                    data = this._pendingData.Concat(data).ToArray();
                }

                this._pendingData = null;

                // Without a CR (13) the reply is incomplete; everything is kept until a later
                // packet completes it.
                if(!data.Contains((byte)13)) {
                    this._pendingData = data;
                    return;
                }

                // Only the first CR-terminated reply is taken, and the rest is kept as pending.
                // For example, pending "S0" plus packet "12\rV" gives the message "S012" and
                // pending "V".
                var msg = data.TakeWhile(d => d != 13).ToArray();

                this._pendingData = data.Skip(msg.Length + 1).ToArray();
                // A leading byte 168 is dropped before decoding.
                if(msg[0] == 168) {
                    msg = msg.Skip(1).ToArray();
                }

                var message = Encoding.ASCII.GetString(msg).Trim('\r', '\0');
                // The unprocessed remainder is decoded only so it can appear in log messages.
                skippedData = Encoding.ASCII.GetString(this._pendingData).Trim('\r', '\0');

                // A reply starting with "ERROR" is logged with the last command and counted as an
                // invalid response, not dispatched.
                var isError = message.StartsWith("ERROR");

                if (!isError) {
                    string subMessage;
                    // ValidateResponse classifies the reply and gives back its payload. Any type
                    // other than status, version or debug line throws and ends in the catch below.
                    var type = InverterResponse.ValidateResponse(message, out subMessage);

                    switch(type) {
                        case InverterResponseType.StatusResponse: ProcessInverterStatusResponse(subMessage); break;
                        case InverterResponseType.VersionResponse: ProcessInverterVersionResponse(subMessage); break;
                        case InverterResponseType.DebugLine: ProcessDebugLineEvent(subMessage); break;
                        default: throw new ArgumentOutOfRangeException($"Invalid response type: {type}");
                    }

                    if (skippedData.Length > 0) {

                        this._comm.Iface.LogDebug(Source.BootloaderCommunication, "Communication warning valid response for (" + this._lastCommand + ") but skipped the following data (" + skippedData + ")");
                    }
                }
                else {
                    this._comm.Iface.LogWarning(Source.BootloaderCommunication, "Communication error (" + message + ") while sending command (" + this._lastCommand + ") with skipping response(" + skippedData + ")");
                    this._comm.InvalidResponseReceived();
                }
            }
            catch (Exception ex) {
                // Parse failures from any step above are logged together with the command that
                // caused them and reported to the communication layer as an invalid response.
                this._comm.Iface.LogWarning(Source.BootloaderCommunication, "Last command (" + this._lastCommand + ") generated error (" + ex.Message + ") with skipping response(" + skippedData + ")");
                this._comm.InvalidResponseReceived();
            }
        }

        /// <summary>
        /// Parses a status reply and forwards it to the pending request. Temperature and change
        /// tracking use only valid statuses.
        /// </summary>
        private void ProcessInverterStatusResponse(string message)
        {
            // Only the text after the last CR is parsed.
            message = message.Split('\r').Last();

            var status = DischargeStatus.ParseInverterResponse(_comm.Iface, Version, message);

            if (status.Valid)
            {
                if (_lastStatus == null)
                {
                    _comm.Device.LogWarning(Source.BootloaderCommunication, $"First inverter status received during this run: {status}");
                }

                // A change in any reset, error, watchdog or UART field between two consecutive
                // valid statuses is logged with both states.
                if (_lastStatus != null)
                {
                    // Verify important items which should not happen during operations
                    // but should be recorded.
                    var paramsTest = status.HasError != _lastStatus.HasError
                                  || status.ResetCount != _lastStatus.ResetCount
                                  || status.ResetCause != _lastStatus.ResetCause
                                  || status.LastErrorStatus != _lastStatus.LastErrorStatus
                                  || status.ErrorCode != _lastStatus.ErrorCode
                                  || status.WatchDogFlags != _lastStatus.WatchDogFlags
                                  || status.UartErrorCounter != _lastStatus.UartErrorCounter
                                  || status.LastUartErrorStatus != _lastStatus.LastUartErrorStatus;

                    if (paramsTest)
                    {
                        _comm.Device.LogWarning(Source.BootloaderCommunication, $"Inverter has changed important status field from:\r\n..: {_lastStatus}\r\nTo: {status}");
                    }
                }

                _lastStatus = status;

                // Prevent the ac errors to influence the temperature data when PSU is off
                if (!status.ACErrorCode)
                {
                    Temperature = status.Temperature;
                    TemperaturePercentage = status.TemperaturePercentage;
                }
            }

            // LastStatus is updated even for an invalid status, whereas _lastStatus above keeps
            // only valid ones.
            LastStatus = status;

            _comm.Response(status);
        }

        private void ProcessInverterVersionResponse(string message) {
            this._comm.Response(DischargeVersion.ParseInverterResponse(message));
        }

        private void ProcessDebugLineEvent(string message) {
            this._comm.AsyncMessage(DischargeDebugLine.ParseInverterResponse(this._comm.Iface, message));
        }

        /// <summary>
        /// A non-null version updates Version and Checksum and notifies the interface. A null
        /// result raises an error only if no version has been known before.
        /// </summary>
        private void setVersion(object sender, IDischargerVersion version) {

            if(version != null) {
                this.Version = version.FirmwareVersion;
                this.Checksum = version.CheckSum;

                this._comm.Iface.VersionChanged(version);
            }
            else if(Version == null) {
                SendValidationError(Utils.Format(Strings.InverterCommunicationFailureOnInitialize, this._comm.Iface.ScannedSerial));
            }
        }

        /// <summary>
        /// Stores the callback and starts a programming pass; the result arrives later through
        /// BootloadFinished and the status/version chain.
        /// </summary>
        public void Authenticate(Action<AuthenticationResult> valid) {
            Extensions.Validate(valid);

            this._inverterValidated = valid;

            this.TryProgramDevice(this.BootloadFinished);
        }

        /// <summary>
        /// Runs the bootloader check and update on a device thread, then calls callback with
        /// (canContinue, updated).
        /// </summary>
        private void TryProgramDevice(Action<bool, bool> callback) {
            // A still-running earlier pass is suspended before its field is replaced by the new
            // thread.
            if(this._updateThread?.IsAlive ?? false) {
                this._updateThread.Suspend();
            }

            this._updateThread = this._comm.Device.StartJalmetecThread(context => {
                var attempt = 10;
                bool updated = false, resetFound = false;

                // The post-decrement allows up to 11 passes (attempt values 10 down to 0). The
                // loop ends early when a reset is seen, when the device is in application mode, or
                // when it goes offline.
                while(!resetFound && attempt-- >= 0) {
                    bool success;

                    // Loop if we need to force the update but could not communicate
                    do {
                        // With _forceUpdate set, this retries until the bootloader answers, with
                        // no retry limit.
                        success = this._bootloader.Initialize(out resetFound);
                    } while(this._forceUpdate && !success);

                    if(success) {
                        // First attempt to update bootloader when the bootloader was to old.
                        if(this._bootloader.Context.Version < new Version(10, 0))
                        {
                            updated |= this.UpdateBootloader();
                        }

                        // We need to give the bootloader time to stablisize it's UART connection,
                        // even when we do not require the update, the update procedure adds this
                        // giving time pause.
                        updated |= this.UpdateApplication();
                    }
                    else if(resetFound) {
                        // this will have been started according to the bootloader since it has sent a 0x5F to our driver about it's restart.
                        this._inApplication = true;
                    }

                    // Wait for a short while for the device to match its internal status.
                    Thread.Sleep(10);

                    // Once the application is running, no further passes are needed.
                    if(this._inApplication) {
                        break;
                    }

                    // Going offline ends the pass without invoking the callback.
                    if(!this.IsOnline) {
                        return;
                    }
                }

                // canContinue needs both a reported reset and application mode. updated is true if
                // either image was written in any pass.
                callback?.Invoke((resetFound && this._inApplication), updated);
            }, "Inverter Bootloader Test");
        }

        /// <summary>
        /// Writes the bootloader image from the FirmwareFiles folder and starts it. It returns true
        /// on success and false after four failed tries (attempt 3 down to -1).
        /// </summary>
        private bool UpdateBootloader() {
            int attempt = 3;
            bool loop;

            do {
                loop = false;
                
                try {
                    var targetFile = Path.Combine(Utils.ApplicationPath, "FirmwareFiles", this._comm.Iface.DischargerBootloaderFileName);

                    // Polls every 100 ms until the shared update handler can be claimed.
                    while(!BootloaderProgressHandler.TryClaimInstance()) {
                        Thread.Sleep(100);
                    }
                    
                    // Request a progress monitor, when none is granted do not wait for one.
                    if (!DeviceUpdateManager.RequestProgressMonitor(this._comm.Iface as IDevice, this.AwaitMonitor, BootloaderProgressHandler.ProgressMonitorClosed)) {
                        // When no progress monitor is granted, the event is set here so that the
                        // wait below returns at once.
                        this._awaitMonitor.Set();
                    }

                    // Blocks until AwaitMonitor has stored a granted monitor, or until the
                    // self-set above.
                    this._awaitMonitor.WaitOne(System.Threading.Timeout.Infinite);

                    // We now have gained access to the update system, start the process.
                    this._bootloader.ProgressMonitor = this._updateMonitor;

                    // Erase and program happen while the file is open; FileShare.ReadWrite lets
                    // other readers or writers keep the file open.
                    using (var fr = File.Open(targetFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                        this._bootloader.EraseBootloader();

                        this._bootloader.ProgramBootloader(fr);
                    }

                    // Starts the new bootloader. The 250 ms pause below follows before the caller
                    // goes on.
                    this._bootloader.Run();
                                    
                    this._updateMonitor?.Done();
                    this._bootloader.ProgressMonitor = null;

                    Thread.Sleep(250);

                    return true;
                }
                catch(Exception ex) {
                    // NotSupportedException and TimeoutException count as expected failures and
                    // are not logged; every failure still closes the monitor and retries.
                    var unknownException = !(ex is NotSupportedException || ex is TimeoutException);
                    if (unknownException)
                    {
                        Logger.Log(Source.BootloaderCommunication, ex);
                    }

                    this._updateMonitor?.Done();
                    this._bootloader.ProgressMonitor = null;

                    // If were here an exception wants to reset the system.
                    Thread.Sleep(250);

                    // Three retries after the first failure, so four tries in total.
                    if (--attempt >= 0) {
                        loop = true;
                    }
                }
            } while(loop);

            return false;
        }

        /// <summary>
        /// Updates the application.
        /// </summary>
        /// <returns></returns>
        private bool UpdateApplication() {
            // Reprograms the application when needed, otherwise just starts it. It returns true
            // only when an image was written. A Run() that returns false leaves the loop without a
            // retry and returns false; exceptions retry as in UpdateBootloader.
            int attempt = 3;
            bool loop;

            do {
                loop = false;

                try {
                    var info = this._bootloader.GetFirmwareInformation();

                    // If were here the device is updated and/or did update it's hardware
                    var update = !info.HasFirmware || info.FirmwareVersion != this._comm.Iface.AllowedInverter.FirmwareVersion || !this._comm.Iface.AllowedInverterVersions.Any(v => v.Version == info.FirmwareVersion && v.Checksums.Contains(info.Checksum)) || this._forceUpdate;

                    // The update happens when the device has no firmware, when its version differs
                    // from the allowed firmware version, when no allowed entry matches both its
                    // version and checksum, or when an update is forced.
                    if(update) {
                        var targetFile = Path.Combine(Utils.ApplicationPath, "FirmwareFiles", this._comm.Iface.DischargerFirmwareFileName);

                        while(!BootloaderProgressHandler.TryClaimInstance()) {
                            Thread.Sleep(100);
                        }
                        
                        // Request a progress monitor, when none is granted do not wait for one.
                        if (!DeviceUpdateManager.RequestProgressMonitor(this._comm.Iface as IDevice, this.AwaitMonitor, BootloaderProgressHandler.ProgressMonitorClosed)) {
                            this._awaitMonitor.Set();
                        }

                        this._awaitMonitor.WaitOne(System.Threading.Timeout.Infinite);

                        // The force flag is cleared before programming, so a failed write after
                        // this point is no longer forced on the next pass.
                        this._forceUpdate = false;

                        using (var fr = File.Open(targetFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                            this._bootloader.ProgressMonitor = this._updateMonitor;

                            this._bootloader.EraseApplication();

                            this._bootloader.ProgramApplication(fr);

                            this._bootloader.Run();
                        }

                        // Application mode is set only after Run returns, so from then on
                        // ProcessData treats packets as ASCII replies.
                        this._inApplication = true;

                        this._updateMonitor?.Done();
                        this._bootloader.ProgressMonitor = null;

                        return true;
                    }

                    // When the firmware is acceptable, starting it puts the device in application
                    // mode without any write.
                    if(_bootloader.Run()) {
                        this._inApplication = true;

                        return false;
                    }
                }
                catch(Exception ex) {
                    var unknownException = !(ex is NotSupportedException || ex is TimeoutException);
                    if (unknownException)
                    {
                        Logger.Log(Source.BootloaderCommunication, ex);
                    }
                    this._updateMonitor?.Done();
                    this._bootloader.ProgressMonitor = null;

                    // If were here an exception wants to reset the system.
                    Thread.Sleep(250);

                    if(--attempt >= 0) {
                        loop = true;
                    }
                    
                }
            } while(loop);

            return false;
        }

        /// <summary>
        /// The grant callback for RequestProgressMonitor. It stores the monitor before signalling,
        /// so the waiting update routine sees it.
        /// </summary>
        private void AwaitMonitor(IProgressMonitor monitor) {
            this._updateMonitor = monitor;
            this._awaitMonitor.Set();
        }
        
        /// <summary>
        /// Bootload has finished its function.
        /// </summary>
        /// <param name="canContinue">
        ///   <c>true</c> if this instance can retrieve the version;
        /// otherwise, <c>false</c>.
        /// </param>
        /// <param name="updated"><c>true</c> if the device has been updated.</param>
        private void BootloadFinished(bool canContinue, bool updated) {
            // Runs on a separate thread from the programming pass. An update yields Updated; a
            // running application moves on to the status query; anything else yields
            // InvalidInverterHardwareVersion.
            this._comm.Device.StartJalmetecThread(context => {
                if(updated) {
                    this.SendValidationResult(AuthenticationResult.Updated);
                }
                // if the system has or had firmware loaded and the firmware was determined to be valid but needs to be updated ...
                else if(canContinue) {
                    this.TryGetInverterStatus();
                }
                else {
                    this.SendValidationResult(AuthenticationResult.InvalidInverterHardwareVersion);
                }
            }, "Inverter version validation thread");
        }

        /// <summary>
        /// Starts the status step of authentication; gotDischargerStatus receives the reply.
        /// </summary>
        private void TryGetInverterStatus() {
            this.GetStatus(this.gotDischargerStatus);

            this._comm.Iface.LogDebug(Source.InverterCommunication, "Get inverter status");
        }

        /// <summary>
        /// Only a valid status moves on to the version query; otherwise the status request is
        /// repeated, with no retry limit.
        /// </summary>
        private void gotDischargerStatus(object sender, IDischargerStatus status) {
            if(status != null && status.Valid) {
                this.TryGetInverterVersion();
            }
            else {
                this.TryGetInverterStatus();
            }
        }

        /// <summary>
        /// If the version request cannot be sent, authentication is reported as Successful without
        /// a version check.
        /// </summary>
        private void TryGetInverterVersion() {
            if(!this.GetVersion(this.gotDischargerVersion)) {
                this._comm.Iface.LogDebug(Source.InverterCommunication, "Can't get inverter status");
                this.SendValidationResult(AuthenticationResult.Successful);
            }
            else {
                this._comm.Iface.LogDebug(Source.InverterCommunication, "Get inverter version");
            }
           
        }

        /// <summary>
        /// Validates the reported version. It either starts a forced reflash or reports exactly one
        /// AuthenticationResult. ArgumentOutOfRangeException triggers a new version request.
        /// </summary>
        private void gotDischargerVersion(object sender, IDischargerVersion version) {
            try {
                var result = AuthenticationResult.Successful;

                // An update is needed when no allowed entry has the allowed firmware version
                // together with the reported checksum.
                var updateNeeded = version != null && !this._comm.Iface.AllowedInverterVersions.Any(s => s.Version == this._comm.Iface.AllowedInverter.FirmwareVersion && s.Checksums.Contains(version.CheckSum));

                // If were here we have found an invalid version and want to update the controller.
                if (updateNeeded) {
                    // Leaving application mode before jumping makes ProcessData queue the
                    // bootloader bytes for GetChar again.
                    this._inApplication = false;
                    this._forceUpdate = true;

                    this._bootloader.JumpToBootloader();
                    this.TryProgramDevice(this.BootloadFinished);
                    return;
                }

                this.setVersion(sender, version);

                if(version == null) {
                    this.SendValidationError(
                        (this._comm.Iface.DischargerVersion == DischargerVersion.None)
                            ? Utils.Format(Strings.ACNotConnectedOnInitialize, this._comm.Iface.ScannedSerial)
                            : Utils.Format(Strings.InverterCommunicationFailureOnInitialize, this._comm.Iface.ScannedSerial));
                    result = AuthenticationResult.AuthenticationTimedOut;
                }
                else if(!this.IsValidDischargerDevice(version, out result)) {
                    this.SendValidationError(Utils.Format(Strings.InvalidInverterFirmwareVersion, version.FirmwareVersion, version.CheckSum));
                }
                else if(version.InverterType != this._comm.Iface.DeviceTypeString) {
                    this.SendValidationError($"Found invalid inverter firmware, required: '{this._comm.Iface.DeviceTypeString}' found '{version.InverterType}'");
                    result = AuthenticationResult.InvalidInverterForDevice;
                }
                else if(this._comm.Iface.AllowedInverter.HardwareVersion.All(v => v != version.HardwareVersion)) {
                    this.SendValidationError($"Found valid inverter hardware, required: '{this._comm.Iface.AllowedInverter.HardwareVersion}' found '{version.HardwareVersion.Major}'");
                    result = AuthenticationResult.InvalidInverterHardwareVersion;
                }
                else if(this._comm.Iface.DischargerVersion == DischargerVersion.None) {
                    this.SendValidationError(Utils.Format(Strings.InverterPSUReadoutInvalid, this._comm.Iface.ScannedSerial));
                    result = AuthenticationResult.InvalidInverterHardwareVersion;
                }
                else {
                    this._comm.Iface.LogDebug(Source.InverterCommunication, "Found valid inverter version:  {0} Checksum 0x{1:X4}", version.FirmwareVersion, version.CheckSum);
                }

                this.SendValidationResult(result);
            }
            catch(ArgumentOutOfRangeException) {
                this.TryGetInverterVersion();
            }
        }

        /// <summary>
        /// Each stored callback gets exactly one result; later calls reach the no-op.
        /// </summary>
        private void SendValidationResult(AuthenticationResult result) {
            this._inverterValidated(result);
            this._inverterValidated = b => {};
        }

        /// <summary>
        /// Valid when some allowed entry matches both firmware version and checksum; a
        /// NotImplementedException from the list counts as not valid.
        /// </summary>
        private bool IsValidDischargerDevice(IDischargerVersion dv, out AuthenticationResult result) {
            result = AuthenticationResult.Successful;

            try {
                if(!this._comm.Iface.AllowedInverterVersions.Any(s => s.Version == dv.FirmwareVersion && s.Checksums.Contains(dv.CheckSum))) {
                    result = AuthenticationResult.InvalidInverterVersion;
                }
            }
            catch (NotImplementedException)
            {
                return false;
            }

            return result == AuthenticationResult.Successful;
        }

        /// <summary>
        /// The callback is validated only when in application mode, because &amp;&amp;
        /// short-circuits. Outside application mode the call returns false and sends nothing.
        /// </summary>
        public bool GetStatus(Action<object, IDischargerStatus> callback) {
            return this._inApplication && this.SendCommand("S", callback.Validate(), true);
        }

        public bool GetVersion(Action<object, IDischargerVersion> callback) {
            return this._inApplication &&
                   this.SendCommand("V", callback.Validate(), true);
        }

        /// <summary>
        /// Converts amps to milliamps and truncates watts to whole units; minDischargeVoltage is
        /// not part of the command. Example: contCurrent 2.5 gives 2500, sent as hex "09C4".
        /// </summary>
        public bool SetLimits(double contCurrent, double maxCurrent, double contPower, double maxPower, double minDischargeVoltage, Action<object, IDischargerStatus> callback) {
            callback.Validate();

            return this._inApplication && this.SetLimits(
                       (uint)(contCurrent * 1000),
                       (uint)(maxCurrent * 1000),
                       (uint)contPower,
                       (uint)maxPower,
                       callback);
        }

        /// <summary>
        /// Each value is formatted with X4, which pads to at least four hex digits, so 100 W
        /// becomes "0064".
        /// </summary>
        private bool SetLimits(uint contCurrent, uint maxCurrent, uint contPower, uint maxPower, Action<object, IDischargerStatus> callback) {
            callback.Validate();

            return this._inApplication && this.SendCommand($"L{contCurrent:X4}{maxCurrent:X4}{contPower:X4}{maxPower:X4}", callback.Validate(), true);
        }

        /// <summary>
        /// Negative currents are clamped to zero, so only discharge currents reach the inverter.
        /// Example: 1.5 A gives 1500 mA, so the command is "P05DC".
        /// </summary>
        public bool SetCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback) {

            //only convert positive current to inverter 'current'
            current = Math.Max(current, 0);

            return this._inApplication &&
                   this.SendCommand(
                       $"P{(int)(current*1000):X4}", callback.Validate(), true);
        }

        /// <summary>
        /// The fan action is sent as its decimal enum value after "F".
        /// </summary>
        public bool FanControl(FanAction action, Action<object, IDischargerStatus> callback) {
            return this._inApplication &&
                   this.SendCommand($"F{(int)action}", callback.Validate(), true);
        }

        /// <summary>
        /// Each limit is multiplied by 10 and sent as four hex digits. For example, 50.0 Hz gives
        /// 500, sent as "01F4", and 230.0 V gives 2300, sent as "08FC".
        /// </summary>
        public bool SetAcGridLimits(double minFrequency, double maxFrequency, double minVoltage, double maxVoltage, Action<object, IDischargerStatus> callback) {
            return this._inApplication &&
                   this.SendCommand(
                       $"G{(int)(minFrequency*10):X4}{(int)(maxFrequency*10):X4}{(int)(minVoltage*10):X4}{(int)(maxVoltage*10):X4}", callback.Validate(), true);
        }

        /// <summary>
        /// The AC range enum value is sent as four hex digits after "A".
        /// </summary>
        public bool SetAcRange(ACRange acRange, Action<object, IDischargerStatus> callback) {
            return this._inApplication &&
                   this.SendCommand($"A{(int)acRange:X4}", callback.Validate(), true);
        }

        public bool SetDcRange(DCRange dcRange, Action<object, IDischargerStatus> callback) {
            callback.Validate();

            // DC ranges are not supported by this inverter.
            return false;
        }

        /// <summary>
        /// Forces a full reflash from the bootloader. When the pass ends, the callback runs and the
        /// device is reset, whatever the outcome; the method itself always returns true.
        /// </summary>
        public bool UpdateFirmware(Action callback) {
            callback.Validate();
            
            this._bootloader.JumpToBootloader();
            this._inApplication = false;
            this._forceUpdate = true;

            this.TryProgramDevice((b, u) => {
                callback.Invoke();
                this._comm.Device.Reset(true);
            });

            return true;
        }

        /// <summary>
        /// Builds "E" followed by two hex digits per serial byte, so {0x12, 0xAB} gives "E12AB".
        /// </summary>
        public bool WriteMcuSerial(byte[] serial, Action<object, IDischargerVersion> callback) {
            var msg = new StringBuilder();
            msg.Append("E");

            foreach(var c in serial) {
                msg.Append($"{c:X2}");
            }

            return this._inApplication &&
                   this.SendCommand(msg.ToString(), callback.Validate(), true);
        }

        /// <summary>
        /// Suppresses only consecutive duplicates; the message is stored even when it is not
        /// raised.
        /// </summary>
        private void SendValidationError(string message) {
            if (this._lastValidationError != message) {
                this.ValidationError(message);
            }

            this._lastValidationError = message;
        }

        /// <summary>
        /// Requests the DC to immediately reset by code, this will trigger the DC to halt all operations and cause the
        /// DC to send it's last error value with added reset code value(See firmware definitions.) This wil cause the
        /// DC to not accept any more commands for at least 100 Miliseconds.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool Reset(Action<object, IDischargerStatus> callback) {
            return this._inApplication &&
                   this.SendCommand("R", callback.Validate(), true);
        }

        /// <summary>
        /// Sends a command to the discharger, this wil add the command prefix in order to communicate with the
        /// chosen discharger properly.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="callback">The callback to invoke when the command has been processed, will give the allowed object type if succeeded, which depends on the type of command and the response.</param>
        /// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
        /// <param name="args">The arguments.</param>
        private bool SendCommand(string command, ICallback callback, bool allowedToLog = true, params Object[] args) {
            // The command is passed through string.Format, so braces in it would be read as format
            // items.
            var cmd = string.Format(command, args);
            this._lastCommand = cmd;

            // Every application command is framed with a leading 0x7F byte and a trailing CR.
            var cmdMessage = "\u007F" + cmd + "\r";
            return this._comm.SendCommand(cmdMessage, allowedToLog, callback);
        }

        public void ResetInput() {
        }

        /// <summary>
        /// Sends one raw byte to the bootloader, keeping only the low 8 bits of chr.
        /// </summary>
        public bool PutChar(int chr) {
            return this._comm.SendCommand(new[] { (byte)chr });
        }

        /// <summary>
        /// Serves the bootloader byte by byte from the current queued block, and takes the next
        /// block only after this one is used up.
        /// </summary>
        public  int GetChar() {
            byte value;

            // If we have a block of data left, return the data in the block.
            if(this._lastBlock != null && this._blockOffset < this._lastBlock.Length) {
                value = this._lastBlock[this._blockOffset++];

                return value;
            }

            // Else wait for new data to arrive.
            if(!this._dischargerData.TryTake(out this._lastBlock, this.Timeout)) {
                // Waits at most Timeout milliseconds for the next packet, then fails with a
                // TimeoutException that the bootloader code must handle.
                throw new TimeoutException("no data received");
            }

            // Reset block position in data
            this._blockOffset = 0;

            // Retrieve the value, might cause an error if the first data is an empty thing.
            value = this._lastBlock[this._blockOffset++];

            return value;
        }

        /// <summary>
        /// Sends data in 56-byte segments and then reads readLength bytes. A 130-byte buffer goes
        /// out as 56, 56 and 18 bytes.
        /// </summary>
        public byte[] WriteRead(byte[] data, int readLength) {
            var successful = true;
            var blockCounter = 0;
            var offset = 0;

            // Sending stops after the first segment that fails, but the read below still runs.
            while(offset < data.Length && successful) {
                var segment = data.Skip(offset).Take(56).ToArray();

                successful &= this._comm.SendCommand(segment);

                offset += segment.Length;
                blockCounter++;
            }

            return this.Read(readLength);
        }

        /// <summary>
        /// Collects exactly length bytes through GetChar; a length of 0 returns an empty array
        /// without waiting.
        /// </summary>
        public byte[] Read(int length) {
            var result = new byte[length];
            int counter = 0;

            while(counter < length) {
                result[counter++] = (byte)this.GetChar();
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Read timeout in milliseconds for GetChar when waiting on the packet queue.
        /// </summary>
        public int Timeout { get; set; }

        #region IInverter Implementation

        public DischargerVersion DischargerVersion => DischargerVersion.V3;

        public IDischargerBootloader LastBootloaderResponse { get; private set; }

        public IDischargerStatus LastStatus { get; private set; }

        public double Temperature { get; private set; }

        public int TemperaturePercentage { get; private set; }

        public double TemperatureAmbient => (2048);

        public double TemperatureFanOn => (331);

        public double TemperatureFanOff => (371);

        public double TemperatureCritical => (638.976);

        public bool HasOverTemperature => this.Temperature < this.TemperatureCritical + CriticalTemperatureSpacing;

        public Channel UsedChannel => this._usedChannel.Value;

        public Version Version { get; private set; }

        public string HardwareVersion => "A";

        public Version HardwareVersionObject => new Version(0, 0);

        public uint Checksum { get; private set; }

        /// <summary>
        /// IsUsed and IsFree are complements of each other, both derived from the claimed channel.
        /// </summary>
        public bool IsUsed => this.UsedChannel != Channel.None;

        public bool IsFree => this.UsedChannel == Channel.None;

        public bool IsOnline { get; set; }
        #endregion
    }
}
