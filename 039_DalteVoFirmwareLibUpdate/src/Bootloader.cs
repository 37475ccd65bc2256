/*
 * Drives firmware updates and device authentication over a register-based link whose transport a
 * subclass supplies through Read, Write and the other abstract members. A one-slot semaphore
 * serializes operations. Each public method claims it, starts an asynchronous process or
 * authentication-register request, and releases it in that request's completion callback, or at
 * once if the start returns false or throws. GetVersionInformation has to finish first, because it
 * sets the firmware information, the transfer data register, the crypto configuration and the
 * scanned firmware file list that the file filters and signature checks read. Timers from
 * StartTimer report to this instance through attach and detach hooks.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DalteVo.Firmware.LibFiles;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibUpdate.Atomics;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;
using DalteVo.Firmware.LibUpdate.StateProcesses;
using DalteVo.Firmware.LibUpdate.UI;
using IProgrammingParameters = DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters;

namespace DalteVo.Firmware.LibUpdate
{
    /// <summary>
    /// Event arguments holding a single pass/fail result, fixed in the constructor because the
    /// setter is private.
    /// </summary>
    internal class CommunicationResponseArgs : EventArgs
    {
        internal CommunicationResponseArgs(bool success)
        {
            Success = success;
        }

        internal bool Success { get; private set; }

        public override string ToString()
        {
            return "CommResponse: " + (Success ? "success" : "failed");
        }
    }

    /// <summary>
    /// Subclasses provide the device link (Read, Write, ResetCommunication, DeviceConnected), the
    /// firmware folder and extension, the programming parameters and Prepare; the rest of the class
    /// sequences operations on top of those.
    /// </summary>
    public abstract class Bootloader : IFirmwareUpdate, IParentDevice, IParentDevice<ICommunicationResponse, IRegister>
    {
        /// <summary>
        /// Set inside the GetVersionInformation callback and null if the result was not a
        /// FirmwareInformation; the file filters and signature checks dereference it, so they need
        /// a successful version read first.
        /// </summary>
        internal FirmwareInformation FirmwareInfo;
        private readonly ConcurrentDictionary<int, PairedTimer> _timers = new ConcurrentDictionary<int, PairedTimer>();
        /// <summary>
        /// Session key delivered by the last completed KeyExchange and read by WriteSecret; it sits
        /// in an atomic wrapper because it is set inside a completion callback and read by a later,
        /// separate call.
        /// </summary>
        private readonly AtomicObject<byte[]> _sessionKey = new AtomicObject<byte[]>();
        /// <summary>
        /// Initial and maximum count are both 1, so at most one operation owns the device channel
        /// at a time; every successful claim must be matched by exactly one release, in the
        /// completion callback or on a failed start.
        /// </summary>
        internal readonly Semaphore LibraryFree = new Semaphore(1, 1);

        protected Bootloader()
        {
            // Builds the register set with this instance as its parent device, so the control,
            // status, state and authentication registers exist from construction on.
            RegisterSet = new BootloaderV2RegisterSet(this);
        }

        /// <summary>
        /// A process that failed to start never runs its completion callback, so the claim is
        /// dropped here; on true the callback owns the release.
        /// </summary>
        private bool ReturnStartInfo(bool started)
        {
            if (!started) { ReleaseChannel(); }
            return started;
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the channel: 0 tests without blocking and -1 waits
        /// indefinitely, which is the startWaitTimeout default used by the public methods.
        /// </summary>
        protected virtual bool ClaimChannel(int timeout)
        {
            return LibraryFree.WaitOne(timeout);
        }

        /// <summary>
        /// Semaphore.Release returns the count before the release and throws if the slot is already
        /// free, so this call must pair with one successful claim.
        /// </summary>
        protected virtual bool ReleaseChannel()
        {
            return LibraryFree.Release() == 1;
        }

        #region [   Async Timer functions   ]
        /// <summary>
        /// One-shot form: a period of -1 turns off periodic signalling, so the callback fires once
        /// after dueTime milliseconds.
        /// </summary>
        public PairedTimer StartTimer(int dueTime, TimerCallback callback, string name)
        {
            return StartTimer(dueTime, -1, callback, name);
        }
        public PairedTimer StartTimer(int dueTime, int period, TimerCallback callback, string name)
        {
            return new PairedTimer(this, dueTime, period, callback, name);
        }

        /// <summary>
        /// Called from the PairedTimer constructor, while Detache is called from its Dispose; both
        /// only forward to virtual hooks that do nothing here, so subclasses can track live timers.
        /// </summary>
        internal void Attache(PairedTimer timer)
        {
            AsyncObjectAttached(timer);
        }

        protected virtual void AsyncObjectAttached(PairedTimer timer)
        {
        }

        internal void Detache(PairedTimer timer)
        {
            DetacheAsyncObjectDetached(timer);
        }

        internal virtual void DetacheAsyncObjectDetached(PairedTimer timer)
        {

        }
        #endregion

        #region [   Update and Version functions    ]
        /// <summary>
        /// The method starts an asynchron call to the firmware that directly answers. The
        /// call reads all firmware info and returns it.
        /// </summary>
        /// <param name="versionInfo">The firmware infos</param>
        /// <returns>True if the call was released, otherwise False</returns>
        public bool GetVersionInformation(Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            // A zero timeout makes the version read fail at once with false if another operation
            // holds the channel, instead of queueing behind it.
            if (!ClaimChannel(0)) { return false; }
            Prepare();
            GetFirmwareVersions process = new GetFirmwareVersions(this, true, (obj, fwInfo, result) =>
            {
                // If the result is not the concrete type, FirmwareInfo is left null, yet the
                // caller still gets the original fwInfo and result after the channel is released
                // and the file list is rescanned.
                FirmwareInfo = fwInfo as FirmwareInformation;
                if (FirmwareInfo == null)
                {
                    ReleaseChannel();
                    UpdateAvailableFirmwareVersions();
                    versionInfo.Invoke(obj, fwInfo, result);
                    return;
                }
                // The data register is rebuilt on every version read and sized to the block size
                // the device reports, so later transfers use this device's block length.
                DataRegister = new ByteArrayRegister(this, Registers.BootloaderData, FirmwareInfo.TransferBlockSize);
                // Crypto signatures are read only from bootloader 1.4 on; older bootloaders leave
                // CryptoConfiguration at its previous value. Every branch releases the channel
                // before rescanning files and calling versionInfo, so that callback may start a
                // new operation.
                if (FirmwareInfo.BootloaderVersion >= new Version(1, 4))
                {
                    // The channel stays claimed through this nested read and is released in its
                    // callback, or right here if the read cannot start.
                    if (!new ReadCryptoSignatures(this, (o, configuration) =>
                    {
                        CryptoConfiguration = configuration;
                        ReleaseChannel();
                        UpdateAvailableFirmwareVersions();
                        versionInfo.Invoke(obj, fwInfo, result);
                    }).Start())
                    {
                        ReleaseChannel();
                        UpdateAvailableFirmwareVersions();
                        versionInfo.Invoke(obj, fwInfo, result);
                        return;
                    }
                }
                else
                {
                    ReleaseChannel();
                    UpdateAvailableFirmwareVersions();
                    versionInfo.Invoke(obj, fwInfo, result);
                }
            });
            return ReturnStartInfo(process.Start());
        }

        /// <summary>
        /// Matches names against FileExtension case-insensitively, so ".bin" matches "FW.BIN". Each
        /// path is rebuilt from FirmwareDirectory and the bare file name, wrapped in a
        /// FileInformation, and the array is sorted by FileInformation's own ordering.
        /// </summary>
        private void UpdateAvailableFirmwareVersions()
        {
            _allAvailableFiles = Directory.GetFiles(FirmwareDirectory)
                .Where(name => name.ToLower().EndsWith(FileExtension.ToLower()))
                .Select(p => Path.Combine(FirmwareDirectory, Path.GetFileName(p)))
                .Select(p => new FileInformation(p))
                .ToArray();
            Array.Sort(_allAvailableFiles);
        }

        /// <summary>
        /// Null until the first version read runs UpdateAvailableFirmwareVersions;
        /// AllAvailableFirmwareFiles and both filtered lists read it.
        /// </summary>
        FileInformation[] _allAvailableFiles;

        /// <summary>
        /// Keeps files whose PID and VID equal the connected device's and whose hardware revision
        /// the device reports as compatible; AvailableFirmwareFiles applies the same IDs without
        /// the revision check.
        /// </summary>
        internal IFileInformation[] GetAvailableFiles
        {
            get
            {
                return AllAvailableFirmwareFiles.Where(info => info.PID == FirmwareInfo.ProductID && info.VID == FirmwareInfo.VendorID &&
                                                        FirmwareInfo.HardwareRevision.Compatible(info)).ToArray();
            }
        }

        /// <summary>
        /// The method starts an asynchron call to the firmware that reads all
        /// firmware infos, compares them to the available files, selects the newest version and
        /// finally downloads the firmware to the device.
        /// </summary>
        /// <param name="progressMonitor">Monitor to check for cancelation and to set progress values</param>
        /// <param name="callback">Callback fired after downloading or on error</param>
        /// <param name="startWaitTimeout">Timeout to wait until device is ready</param>
        /// <returns>True if the call was released, otherwise False</returns>
        public bool Update(IProgressMonitor progressMonitor, Action<UpdateResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            // Both Update overloads and Download share the same claim, Prepare, start and
            // release-in-callback sequence; this overload passes no file, while the others pass
            // the file or path to write.
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            Prepare();
            AutoUpdate process = new AutoUpdate(this, progressMonitor, (result, info) =>
            {
                // Released before the caller's callback runs, so that callback can start another
                // operation on the channel straight away.
                ReleaseChannel();
                callback.Invoke(result, info);
            });
            return ReturnStartInfo(process.Start());
        }

        public bool Update(IFileInformation fileInfo, IProgressMonitor progressMonitor, Action<UpdateResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            Prepare();
            Update process = new Update(this, fileInfo, progressMonitor, (result, info) =>
            {
                ReleaseChannel();
                callback.Invoke(result, info);
            });
            return ReturnStartInfo(process.Start());
        }

        public bool Download(string fileLocation, IProgressMonitor progressMonitor, Action<UpdateResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            Prepare();
            Download process = new Download(this, fileLocation, progressMonitor, (result, resInfo) =>
            {
                ReleaseChannel();
                callback.Invoke(result, resInfo);
            });
            return ReturnStartInfo(process.Start());
        }
        #endregion

        #region [   Secure communication functions  ]
        public bool ReadCryptoConfig(Action<object, ICommunicationResponse, AuthenticationStatus, CryptographyConfiguration> callback, int startWaitTimeout = -1)
        {
            // The authentication methods share one pattern: claim the channel, start an
            // AuthControl request, release the channel in its callback, and call the caller's
            // callback only if one was given.
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.ReadConfig((o, args, status, config) =>
                {
                    ReleaseChannel();
                    callback?.Invoke(o, args, status, config);
                }));
            }
            catch (Exception e)
            {
                // Reached when the AuthControl call itself throws, so no callback will run and the
                // claim has to be dropped here; the caller sees a false return and the exception
                // goes to the debug log under a short tag.
                ReleaseChannel();
                LogDebugException(e, "read-config");
                return false;
            }
        }

        public bool ReadHmacSignature(byte[] key, Action<object, ICommunicationResponse, AuthenticationStatus, bool> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.ReadHmac((o, args, status, data) =>
                {
                    // The signature is checked before the channel is released; if the check throws
                    // inside the callback, it counts as failed and the channel is still released.
                    bool success;
                    try
                    {
                        success = Signers.GetSigner(CryptoConfiguration.Config.InternAuthMethod).VerifyDeviceSignature(
                            FirmwareInfo.DeviceIdSignature, data, ProgrammingParameters, key);
                    }
                    catch (Exception ex)
                    {
                        LogDebugException(ex, "read-hmac");
                        success = false;
                    }
                    ReleaseChannel();
                    callback?.Invoke(o, args, status, success);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "read-hmac");
                return false;
            }
        }

        public bool ReadEcDsaSignature(string publicKey, Action<object, ICommunicationResponse, AuthenticationStatus, bool> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.ReadSignature((o, args, status, data) =>
                {
                    bool success;
                    try
                    {
                        // The ECDSA check uses the external authentication method from the crypto
                        // configuration, while ReadHmacSignature uses the internal one; both
                        // verify FirmwareInfo's device ID signature against the data just read.
                        ISigner signer = Signers.GetSigner(CryptoConfiguration.Config.ExternAuthMethod);
                        // A null, empty or whitespace key short-circuits to false without calling
                        // the signer; otherwise the key text is passed to it as ASCII bytes.
                        success = !string.IsNullOrWhiteSpace(publicKey) && signer.VerifyDeviceSignature(
                            FirmwareInfo.DeviceIdSignature, data, ProgrammingParameters, Encoding.ASCII.GetBytes(publicKey));
                    }
                    catch (Exception ex)
                    {
                        LogDebugException(ex, "read-ecdsa");
                        success = false;
                    }
                    ReleaseChannel();
                    callback?.Invoke(o, args, status, success);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "read-ecdsa");
                return false;
            }
        }

        public bool Authenticate(byte[] key, Action<object, ICommunicationResponse, AuthenticationStatus> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.Authenticate(key, (o, args, authStatus) =>
                {
                    ReleaseChannel();
                    callback?.Invoke(o, args, authStatus);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "authenticate");
                return false;
            }
        }

        public bool Unlock(byte[] key, Action<object, ICommunicationResponse, AuthenticationStatus> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.Unlock(key, (o, args, authStatus) =>
                {
                    ReleaseChannel();
                    callback?.Invoke(o, args, authStatus);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "unlock");
                return false;
            }
        }


        public bool Lock(Action<object, ICommunicationResponse, AuthenticationStatus> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.Lock((o, args, authStatus) =>
                {
                    ReleaseChannel();
                    callback?.Invoke(o, args, authStatus);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "lock");
                return false;
            }
        }

        public bool KeyExchange(Action<object, ICommunicationResponse, AuthenticationStatus> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                return ReturnStartInfo(AuthControl.StartKeyExchange((o, args, result, key) =>
                {
                    // Stored before the release, so a WriteSecret started from the callback
                    // already sees this key; the delivered key replaces the previous one without
                    // any check of the result.
                    _sessionKey.Set(key);
                    ReleaseChannel();
                    callback?.Invoke(o, args, result);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "key-exchange");
                return false;
            }
        }

        public bool WriteSecret(byte[] secondHalf, byte[] finalHash, Action<object, ICommunicationResponse, AuthenticationStatus> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(startWaitTimeout)) { return false; }
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Takes the key stored by the most recent KeyExchange, so KeyExchange has to
                // complete before this call for the current session's key to be used.
                return ReturnStartInfo(AuthControl.WriteSecret(_sessionKey.Value, secondHalf, finalHash, (o, args, result) =>
                {
                    ReleaseChannel();
                    callback?.Invoke(o, args, result);
                }));
            }
            catch (Exception e)
            {
                ReleaseChannel();
                LogDebugException(e, "write-secret");
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Each call creates a new form tied to this instance.
        /// </summary>
        public Form GetUpdateForm(bool disableFormClose, Action<string, string, bool> resultNotification)
        {
            return new UpdateSelectionUI(this, disableFormClose, resultNotification);
        }

        public void GotoApplication()
        {
            // Unlike the public operations above, this waits with no timeout and uses the
            // semaphore directly, bypassing the overridable ClaimChannel and ReleaseChannel; it
            // blocks until any running operation has released the channel.
            if (!LibraryFree.WaitOne()) { return; }
            // A false return means the request never started and its callback will not release the
            // channel, so the release happens here instead.
            if (!ControlRegister.GotoApplication((obj, args) => { LibraryFree.Release(); }))
            {
                LibraryFree.Release();
            }
        }

        public void RebootBootloader()
        {
            // Same locking as GotoApplication, but the request restarts the device into the
            // bootloader.
            if (!LibraryFree.WaitOne()) { return; }
            if (!ControlRegister.GotoBootloader((obj, args) => { LibraryFree.Release(); }))
            {
                LibraryFree.Release();
            }
        }


        /// <summary>
        /// Returns a new array on each read; before the first scan the backing field is null and
        /// Enumerable.Cast throws.
        /// </summary>
        public IFileInformation[] AllAvailableFirmwareFiles
        {
            get
            {
                return _allAvailableFiles.Cast<IFileInformation>().ToArray();
            }
        }

        /// <summary>
        /// Returns a list of available firmware files. The list is only filled on a
        /// successful call to the GetVersionInformation method and even if so the list may be empty.
        /// </summary>
        public IFileInformation[] AvailableFirmwareFiles { get { return AllAvailableFirmwareFiles.Where(info => info.PID == FirmwareInfo.ProductID && info.VID == FirmwareInfo.VendorID).ToArray(); } }

        /// <summary>
        /// Null until a version read has returned a FirmwareInformation.
        /// </summary>
        public IFirmwareInformation FirmwareInformation { get { return FirmwareInfo; } }

        internal CryptoConfiguration CryptoConfiguration { get; private set; }

        /// <summary>
        /// Accepts every response by default; subclasses can override this to reject responses.
        /// </summary>
        public virtual bool Validate(ICommunicationResponse response)
        {
            return true;
        }

        public virtual void NotifyChanged(IRegister<ICommunicationResponse> reg)
        {
        }

        public virtual void NotifyChanged(IRegisterSet regset)
        {
        }

        public abstract string FirmwareDirectory { get; }

        public abstract string FileExtension { get; }

        public abstract bool MustReturnToApplication { get; }

        public virtual void ClearInternalExceptions()
        {
        }

        public virtual void ShowInternalExceptions(string msg, string title)
        {
        }

        /// <summary>
        /// Logs only the exception type, a short tag and the stack trace, without the exception
        /// message; LogDebug discards the text unless a subclass overrides it.
        /// </summary>
        public void LogDebugException(Exception ex, string line)
        {
            LogDebug($"Exception ({ex.GetType().Name}): {line}\r\n{ex.StackTrace}");
        }

        public virtual void LogDebug(string line)
        {
        }

        public virtual IProgressMonitor CreateProgressMonitor(string title)
        {
            return ProgressUI.CreateAsyncDialog();
        }

        public abstract IProgrammingParameters ProgrammingParameters { get; }

        public abstract bool UseLargeBlockExtension { get; }

        /// <summary>
        /// Called by the update, download and version methods after claiming the channel and before
        /// starting their process; the authentication methods do not call it.
        /// </summary>
        public abstract void Prepare();

        internal BootloaderV2RegisterSet RegisterSet { get; }

        internal BootloaderControlRegister ControlRegister { get { return RegisterSet.BootloaderControl; } }

        internal BootloaderStatusRegister StatusRegister { get { return RegisterSet.BootloaderStatus; } }

        internal StateRegister StateRegister { get { return RegisterSet.BmsState; } }

        internal StateRegister.States State
        {
            get { return RegisterSet.BmsState.State; }
        }

        /// <summary>
        /// Null until a version read returns a FirmwareInformation; it is replaced on every such
        /// read.
        /// </summary>
        internal ByteArrayRegister DataRegister { get; private set; }

        internal AuthenticationControlRegister AuthControl { get { return RegisterSet.AuthControlRegister; } }

        public override string ToString()
        {
            return "Firmware Update Library";
        }

        public abstract bool Read(IRegister reg, Action<object, ICommunicationResponse> responseCallback);
        public abstract bool Write(IRegister reg, Action<object, ICommunicationResponse> responseCallback);
        public abstract void ResetCommunication();

        public abstract bool DeviceConnected { get; }
    }
}
