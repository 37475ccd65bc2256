using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;
using BelnoRo.BMS.FirmwareUpdateLibrary.StateProcesses;
using BelnoRo.BMS.FirmwareUpdateLibrary.UI;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using MultiLang;
using IBatterySlotBase = BelnoRo.Core.Logic.IBatterySlotBase;

namespace BelnoRo.BMS.FirmwareUpdateLibrary
{
    /// <summary>
    /// The JALMETEC modular firmware library for BMS devices.
    /// </summary>
    public class Bootloader : IParentDevice, IParentDevice<ISBSResponse, ISbsRegister>, IBMSClient
    {
        /// <summary>
        /// Whether or not the library is currently
        /// actively communicating with a device.
        /// </summary>
        readonly AtomicBool _isBusy = new AtomicBool();
        
        /// <summary>
        /// If set, the library forcefully takes over
        /// all internal locks and should return to
        /// be entirely reusable directly after returning,
        /// the side-effect of this however is that the
        /// lock handling mechanics must be implemented
        /// by external code.
        /// </summary>
        readonly bool _disableInternalLocking;

        /// <summary>
        /// Whether or not the communication should
        /// be forcefully ended.
        /// </summary>
        readonly AtomicBool _dropCommunication = new AtomicBool();
        
        /// <summary>
        /// The device address for the Bootloader.
        /// </summary>
        const byte DeviceAddress = 0x54;
        /// <summary>
        /// The I2C specific communication layer configuration.
        /// </summary>
        internal static readonly BMSChannelConfiguration CommI2cConfig = new BMSChannelConfiguration
        {
            Address = DeviceAddress,
            Mode = BMSChannelConfiguration.DefaultModeRegister,
            InternalNackRetryCount = 0x00,
            SoftwareExtension = BMSExtensionMode.Full16Bit
        };
        /// <summary>
        /// The CAN specific communication layer configuration.
        /// </summary>
        internal static readonly BMSChannelConfiguration CommCanConfig = new BMSChannelConfiguration
        {
            Address = DeviceAddress,
            Mode = BMSChannelConfiguration.DefaultModeRegister,
            InternalNackRetryCount = 0x00,
            SoftwareExtension = BMSExtensionMode.LorlarixCan
        };

        /// <summary>
        /// The checksum generator.
        /// </summary>
        internal static readonly ChecksumCRC8 CRC = new ChecksumCRC8();

        /// <summary>
        /// The communication layer in use. Allows
        /// communication via I2C or CAN.
        /// </summary>
        IBMSChannel               _channel;
        /// <summary>
        /// Caches the current communication
        /// layer configuration.
        /// </summary>
        BMSChannelConfiguration   _currentConfig;

        #region IBMSClient Properties
        /// <summary>
        /// <see cref="IBMSClient.Name" />
        /// </summary>
        public string Name => "JALMETEC BMS Firmware Update Library";

        /// <summary>
        /// <see cref="IBMSClient.SettingsGUID" />
        /// </summary>
        public string SettingsGUID => Utils.GetAssemblyGuid();

        /// <summary>
        /// <see cref="IBMSClient.Description" />
        /// </summary>
        public string Description => "Library for allowing firmware updates over the BMS channel of the BA tester";

        /// <summary>
        /// <see cref="IBMSClient.Author" />
        /// </summary>
        public string Author => "Contoso Labs";

        /// <summary>
        /// <see cref="IBMSClient.Version" />
        /// </summary>
        public string Version => Utils.GetAssemblyVersion();

        /// <summary>
        /// <see cref="IBMSClient.MustReturnToApplication"/>
        /// </summary>
        public bool MustReturnToApplication => true;

        /// <summary>
        /// <see cref="IBMSClient.BmsPluginState"/>
        /// </summary>
        public string BmsPluginState { get; private set; }
        #endregion
        
        /// <summary>
        /// With disableInternalLocking the caller holds the channel claim (see _disableInternalLocking).
        /// </summary>
        public Bootloader(bool disableInternalLocking)
        {
            _disableInternalLocking = disableInternalLocking;
            RegisterSet = new BootloaderRegisterSet(this);
            DataRegister = new ByteArrayRegister(
                this, Registers.BootloaderData, 32);
        }

        /// <summary>
        /// Helper function to return the provided value
        /// after doing cleanup if the value represents
        /// an unsuccessful start.
        /// </summary>
        /// <param name="started">
        /// Whether or not the started was successful.
        /// </param>
        /// <returns><paramref name="started"/></returns>
        bool ReturnStartInfo(bool started)
        {
            // Only a failed start releases here; a successful start is released by the completion
            // callback instead.
            if (!started)
                ReleaseChannel(Channel);
            return started;
        }

        /// <summary>
        /// Basic helper to claim a given channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="timmeout">Amount of time before the lock fails to yield.</param>
        /// <returns>Whether or not the channel is claimed.</returns>
        bool ClaimChannel(IBMSChannel channel, int timmeout)
        {
            // The busy flag is set only once the claim succeeded, so a failed claim leaves it as
            // it was. The timeout argument is not used.
            if (!_disableInternalLocking && (channel == null || !channel.ClaimChannel(this)))  return false;
            _isBusy.Set();
            return true;
        }

        /// <summary>
        /// Basic helper to release a given channel.
        /// Also resets the busy state back to not-busy.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>Whether or not the channel could be released.</returns>
        bool ReleaseChannel(IBMSChannel channel)
        {
            // The busy flag is cleared even when the release itself fails or the channel is null.
            var ret = _disableInternalLocking || (channel?.ReleaseChannel(this) ?? false);
            _isBusy.Reset();
            return ret;
        }
        /// <summary>
        /// Gets the firmware version of a given device address.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="versionInfo">
        /// The function to call back when the version information is available.
        /// </param>
        /// <returns>
        /// Whether or not the start-up was successful.
        /// 
        /// Note, due to having to claim ownership of
        /// the communication lines, reading out the
        /// version information may be unsuccessful
        /// due to interfering threads.
        /// </returns>
        public bool GetVersionInformation(IBMSChannel channel, Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            if (!ClaimChannel(channel, 0))  return false;
            
            BmsPluginState = "Read Information";
            // Channel must be set after a successful claim and before the process starts, because
            // setting it also picks the I2C or CAN configuration used by Read and Write.
            Channel = channel;

            // The callback releases the channel before notifying the caller, so the caller may
            // start a new action from inside the callback.
            var getFirmwareVersion = new GetFirmwareVersions(this, true, (o, information, result) =>
            {
                ReleaseChannel(channel);
                versionInfo(o, information, result);
            });

            return ReturnStartInfo(getFirmwareVersion.Start());
        }

        /// <summary>
        /// Returns the name for the bootloader files matching the
        /// given device data.
        /// </summary>
        /// <param name="info">The firmware information to base the name of.</param>
        /// <returns>The formatted version name.</returns>
        internal static string GetFileName(FirmwareInformation info)
        { return string.Format(FileFormat, info.VendorID.ToString("X4"), info.ProductID.ToString("X4"), info.HardwareRevision, info.FirmwareVersion.ToString("000")); }

        /// <summary>
        /// Constructs the file path for a given
        /// vendor ID, product ID, hardware revision
        /// and firmware version.
        /// </summary>
        /// <param name="vid">The vendor identifier.</param>
        /// <param name="pid">The product identifier.</param>
        /// <param name="hwRev">The hardware revision identifier.</param>
        /// <param name="version">The firmware version identifier.</param>
        /// <returns>The constructed filename.</returns>
        private static string ConstructFilePath(ushort vid, ushort pid, char hwRev, string version)
        { return string.Format(FileFormat, vid.ToString("X4"), pid.ToString("X4"), hwRev, version); }

        /// <summary>
        /// A hardware revision of 0xff is searched as revision 'E'. The version is a three-digit
        /// regex, e.g. VID0001_PID0004_RevE_V[0-9]{3}.bctbin.
        /// </summary>
        internal static string[] GetAvailableFiles(FirmwareInformation info)
        { return GetAvailableFiles(ConstructFilePath(info.VendorID, info.ProductID, info.HardwareRevision == 0xff ? 'E' : info.HardwareRevision, "[0-9]{3}")); }

        internal static string[] GetAvailableFiles(FirmwareInformation info, ushort vid, ushort dstPid, ushort[] pidList)
        {
            // The product ID is remapped to dstPid only when both the vendor matches and the
            // product is in pidList; otherwise the plain lookup is used.
            if (!pidList.Contains(info.ProductID) || info.VendorID != vid)
                return GetAvailableFiles(info);
            return GetAvailableFiles(ConstructFilePath(info.VendorID, dstPid, info.HardwareRevision, "[0-9]{3}"));
        }

        private static string[] GetAvailableFiles(string fileMatch)
        {
            // The built file name is used as a regex, so the '.' before bctbin matches any
            // character and there are no anchors, meaning longer names containing the pattern also
            // match.
            var regex = new Regex(fileMatch, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return
                Directory.GetFiles(FirmwareLocation)
                    .Where(name => regex.IsMatch(Path.GetFileName(name)))
                    .Select(Path.GetFileName).ToArray();
        }

        public static string[] GetAvailableFiles(ushort vid, ushort pid, char hwRev, int curVersion)
        {
            var searchPath = ConstructFilePath(vid, pid, hwRev, "[0-9]{3}");
            // Products 0x0001 and 0x0005 look up files published under product 0x0004.
            if (new ushort[] {0x0001, 0x0005}.Contains(pid))
                searchPath = ConstructFilePath(vid, 0x0004, hwRev, "[0-9]{3}");
            return GetAvailableFiles(searchPath);
        }

        /// <summary>
        /// The current version's file name is added to the sorted list, and an update exists when
        /// any name sorts after it. Zero-padded three-digit versions keep the string order numeric,
        /// e.g. V009 before V010.
        /// </summary>
        public static bool HasUpdate(ushort vid, ushort pid, char hwRev, int curVersion)
        {
            var filePid = new ushort[] {0x0001, 0x0005}.Contains(pid) ? (ushort)0x0004 : pid;
            var fileName = string.Format(FileFormat, vid.ToString("X4"), filePid.ToString("X4"), hwRev, curVersion.ToString("000"));

            var availableFiles = GetAvailableFiles(vid, pid, hwRev, curVersion).ToList();
            if(!availableFiles.Contains(fileName)) availableFiles.Add(fileName);
            availableFiles.Sort();

            var fileIndex = availableFiles.IndexOf(fileName);

            // The current name uses the same product as the lookup, so the sort compares versions.
            return fileIndex >= 0 && fileIndex < availableFiles.Count - 1;
        }

        /// <summary>
        /// Performs a firmware update on the provided battery.
        /// </summary>
        /// <param name="channel">The BMS communication channel to use.</param>
        /// <param name="progressMonitor">
        /// A configured progress monitor to die on,
        /// can be used to both reflect the progress
        /// back to the user-interface and allow the
        /// user to terminate the update.
        /// </param>
        /// <param name="callback">
        /// The function to call once the firmware
        /// update has finished or aborted.
        /// </param>
        /// <param name="startWaitTimeout"><see cref="IParentDevice.Update"/></param>
        /// <returns>
        /// Whether or not the update has been
        /// able to start; Failure may indicate
        /// for example that another child device
        /// is currently still doing another action.
        /// </returns>
        public bool Update(IBMSChannel channel, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(channel, startWaitTimeout))  return false;
            

            BmsPluginState = "Updating";
            Channel = channel;
            
            var autoUpdate = new AutoUpdate(this, progressMonitor, (result, info) =>
            {
                ReleaseChannel(channel);
                callback(result, info);
            });

            return ReturnStartInfo(autoUpdate.Start());
        }

        /// <summary>
        /// Performs a given firmware file.
        /// </summary>
        /// <param name="channel">The BMS communication channel to use.</param>
        /// <param name="firmwareFile">
        /// The base path to the firmware file to use, this should be a 
        /// path formatted like: [VID]_[PID]_Rev[HW_REV]_V[SW_VERSION].bctbin
        /// </param>
        /// <param name="progressMonitor">
        /// A configured progress monitor to die on,
        /// can be used to both reflect the progress
        /// back to the user-interface and allow the
        /// user to terminate the update.
        /// </param>
        /// <param name="callback">
        /// The function to call once the firmware
        /// update has finished or aborted.
        /// </param>
        /// <param name="startWaitTimeout"><see cref="IParentDevice.Update"/></param>
        /// <returns>
        /// Whether or not the update has been
        /// able to start; Failure may indicate
        /// for example that another child device
        /// is currently still doing another action.
        /// </returns>
        public bool Update(IBMSChannel channel, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(channel, startWaitTimeout))  return false;

            BmsPluginState = "Updating";
            Channel = channel;

            var update = new Update(this, firmwareFile, progressMonitor, (result, info) =>
            {
                ReleaseChannel(channel);
                callback(result, info);
            });
            return ReturnStartInfo(update.Start());
        }

        /// <summary>
        /// Downloads firmware into a binary file.
        /// </summary>
        /// <param name="channel">The BMS communication channel to use.</param>
        /// <param name="fileLocation">
        /// The target filepath do download to.
        /// </param>
        /// <param name="progressMonitor">
        /// A configured progress monitor to die on,
        /// can be used to both reflect the progress
        /// back to the user-interface and allow the
        /// user to terminate the update.
        /// </param>
        /// <param name="callback">
        /// The function to call once the firmware
        /// has finished downloading.
        /// </param>
        /// <param name="startWaitTimeout"><see cref="IParentDevice.Update"/></param>
        /// <returns>
        /// Whether or not the download could be started.
        /// Note that this excludes the actual downloading
        /// but may refer to issues with the communication
        /// layers like not being able to claim the layer.
        /// </returns>
        /// <remarks>
        /// If a download is successful, it will be successful
        /// in that it moved the entire firmware into a single
        /// file that can be used for updating purposes.
        /// </remarks>
        public bool Download(IBMSChannel channel, string fileLocation, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            if (!ClaimChannel(channel, startWaitTimeout))  return false;

            BmsPluginState = "Downloading";
            Channel = channel;
            
            var download = new Download(this, fileLocation, progressMonitor, (result, res) =>
            {
                ReleaseChannel(channel);
                callback(result, res);
            });

            return ReturnStartInfo(download.Start());
        }

        /// <summary>
        /// <see cref="IBMSClient.ResetState"/>
        /// </summary>
        public bool ResetState()
        {
            // This only raises a flag; the running process has to observe it, and nothing here
            // resets it.
            _dropCommunication.Set();
            return true;
        }

        /// <summary>
        /// <see cref="IBmsCommPhy.Read" />
        /// </summary>
        public bool Read(ISbsRegister reg, Action<object, ISBSResponse> responseCallback)
        {
            // Returns false without a channel. Responses that are not ISBSResponse arrive as null.
            return Channel?.BMSRead(_currentConfig, reg, (o, response) => responseCallback(o, response as ISBSResponse)) ?? false;
        }
        /// <summary>
        /// <see cref="IBmsCommPhy.Write" />
        /// </summary>
        public bool Write(ISbsRegister reg, Action<object, ISBSResponse> responseCallback)
        {
            return Channel?.BMSWrite(_currentConfig, reg, (o, response) => responseCallback(o, response as ISBSResponse)) ?? false;
        }


        /// <summary>
        /// Resets the channel.
        /// </summary>
        internal void ResetCommChannel()
        { Channel?.BMSChannelReset(_currentConfig); }
        
        public BMSChannelConfiguration ChannelConfiguration => _currentConfig;

        #region IBMSClient Members
        /// <summary>
        /// <see cref="IBMSClient.Validate" />
        /// </summary>
        public bool Validate(ISBSResponse response)
        {
            // A missing response or a failed response counts as valid; only a successful response
            // needs a valid PEC.
            if(response == null) return true;

            var validPec = response.ValidPEC;
            return !response.Success || response.ValidPEC;
        }
        #endregion

        #region IBmsChangeNotifier Members
        /// <summary>
        /// <see cref="IBmsChangeNotifier{TRegister}.NotifyChanged(IBmsRegister{TRegister})" />
        /// </summary>
        public void NotifyChanged(IBmsRegister<ISBSResponse> reg)
        { }

        /// <summary>
        /// Notifies that a register set has changed.
        /// </summary>
        public void NotifyChanged(BelnoRo.Core.Devices.Channels.BMS.IRegisterSet regset)
        { }
        #endregion

        #region IInternalExceptions Members
        /// <summary>
        /// <see cref="IInternalExceptions.ClearInternalExceptions" />
        /// </summary>
        public virtual void ClearInternalExceptions()
        { }
        /// <summary>
        /// <see cref="IInternalExceptions.ShowInternalExceptions" />
        /// </summary>
        public virtual void ShowInternalExceptions(string msg, string title)
        { }
        #endregion

        /// <summary>
        /// Gets the update form.
        /// </summary>
        /// <param name="batterySlot">The battery slot.</param>
        /// <param name="device"></param>
        /// <returns></returns>
        public Form GetUpdateForm(IBatterySlotBase batterySlot, BootloadDevice device)
        { return new UpdateSelectionUI(this, batterySlot, device, false); }

        public static string[] AllAvailableFirmwareFiles
        {
            get
            {
                // Unlike GetAvailableFiles, this matches against the full path instead of the file
                // name only.
                var availablePattern = string.Format(FileFormat, "[0-9A-Z]{4}", "[0-9A-Z]{4}", "[A-Z]", "[0-9]{3}");
                var regex            = new Regex(availablePattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                return Directory.GetFiles(FirmwareLocation)
                    .Where(name => regex.IsMatch(name))
                    .Select(Path.GetFileName).ToArray();
            }
        }
        public string[] AvailableFirmwareFiles => AllAvailableFirmwareFiles;

        internal BootloaderRegisterSet    RegisterSet { get; }
        internal BootloaderControlRegister ControlRegister => RegisterSet.BootloaderControl;
        internal BootloaderStatusRegister  StatusRegister  => RegisterSet.BootloaderStatus;
        internal BootloaderStateRegister   StateRegister   => RegisterSet.BmsState;
        internal BootloaderStateRegister.States State      => RegisterSet.BmsState.State;
        internal ByteArrayRegister        DataRegister { get; }

        public bool IsBusy => _isBusy;

        internal const string FileFormat = "VID{0}_PID{1}_Rev{2}_V{3}.bctbin";
        internal static string FirmwareLocation = Path.Combine(Utils.ApplicationPath, "FirmwareFiles");
        internal IBMSChannel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                // value must not be null; anything other than CAN falls back to the I2C
                // configuration.
                _currentConfig = value.Protocol == CommunicationProtocol.CAN ? CommCanConfig : CommI2cConfig;
            }
        }

        public override string ToString()
        { return "Firmware Update Library"; }
    }
}
