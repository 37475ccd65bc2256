using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DalteVo.Firmware.LibFiles;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibUpdate.RegisterSets
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class FirmwareInformation : IFirmwareInformation
    {
        readonly BootloaderV1RegisterSet _registerSet;
        readonly Bootloader _bootloader;

        internal FirmwareInformation(Bootloader bootloader, BootloaderV1RegisterSet registerSet)
        {
            _bootloader = bootloader;
            _registerSet = registerSet;
        }

        /// <summary>
        /// Returns the vendor ID of the device
        /// </summary>
        public ushort VendorID => _registerSet.VendorID;

        /// <summary>
        /// Returns the Product ID of the device
        /// </summary>
        public ushort ProductID => _registerSet.ProductID;

        /// <summary>
        /// Returns the device type, which is a combination of Vendor ID, Product ID and Hardware Revision
        /// </summary>
        public byte[] DeviceID => _registerSet.DeviceID;

        internal DateTime ProductionDate => _registerSet.HardwareInfo.Information.ProductionDate;

        internal string ProductionDateString => _registerSet.HardwareInfo.Information.ProductionDateString;

        internal ushort SequenceNumber => _registerSet.HardwareInfo.Information.SerialNumber;

        /// <summary>
        /// The version of the firmware
        /// </summary>
        public Version FirmwareVersion => _registerSet.BootloaderControl.Information.FirmwareVersion == null ? new Version(0, 0) : new Version(_registerSet.BootloaderControl.Information.FirmwareVersion[0], _registerSet.BootloaderControl.Information.FirmwareVersion[1]);

        public int RawFirmwareVersion => FirmwareVersion.Major << 8 | FirmwareVersion.Minor;

        /// <summary>
        /// The hardware revision of this device
        /// </summary>
        public HardwareRevision HardwareRevision => _registerSet.HardwareInfo.Information.HardwareRevision;

        /// <summary>
        /// The mechanical patch ID of the device
        /// </summary>
        public int MechanicalPatchID => _registerSet.HardwareInfo.Information.MechanicalPatchID;

        /// <summary>
        /// Returns the bootloader version
        /// </summary>
        public Version BootloaderVersion => _registerSet.HardwareInfo.Information.BootloaderVersion;

        /// <summary>
        /// Gets the transfer block size that should be used when communication with the device
        /// </summary>
        public int TransferBlockSize => (_registerSet.HardwareInfo.Information.BlockSizeBuffer + 1) * 32;

        /// <summary>
        /// The total flash size of the device
        /// </summary>
        public uint FlashSize => _registerSet.BootloaderControl.Information.FlashSize;

        /// <summary>
        /// The size of the flash reserved for the application
        /// </summary>
        public uint ApplicationSize => _registerSet.BootloaderControl.Information.ApplicationSize;

        /// <summary>
        /// The size of EEPROM (if any) on this device
        /// 
        /// Returns 0 if not available
        /// </summary>
        public uint EepromSize => _registerSet.BootloaderControl.Information.EepromSize;

        /// <summary>
        /// The number of memory pages
        /// </summary>
        public uint Pages => _registerSet.BootloaderControl.Information.NumberOfPages;

        /// <summary>
        /// The size of each memory page
        /// </summary>
        public uint PageSize
        {
            get
            {
                var info = _registerSet.BootloaderControl.Information.PageSize;
                if ((info & 0x01) == 0x01)
                    return (info & ~0x01u) << 16;
                else return info;
            }

        }

        /// <summary>
        /// The page number of the application start page
        /// </summary>
        public uint ApplicationStartPage => _registerSet.BootloaderControl.Information.ApplicationStartPage;

        /// <summary>
        /// The page number of the application end page
        /// </summary>
        public uint ApplicationEndPage => _registerSet.BootloaderControl.Information.ApplicationEndPage;

        /// <summary>
        /// The flash memory address where the application starts
        /// </summary>
        public uint ApplicationStartAddress => _registerSet.BootloaderControl.Information.ApplicationStartAddress;

        /// <summary>
        /// The flash memory address where the application end
        /// </summary>
        public uint ApplicationEndAddress => _registerSet.BootloaderControl.Information.ApplicationEndAddress;

        /// <summary>
        /// The number of pages that the application are using
        /// </summary>
        public uint ApplicationPages => _registerSet.BootloaderControl.Information.ApplicationPages;

        /// <summary>
        /// The flash memory size required for the authentication
        /// </summary>
        internal uint AuthenticationSize => _registerSet.BootloaderControl.Information.AuthenticationSize;

        /// <summary>
        /// The flash memory address where the authentication start
        /// </summary>
        internal uint AuthenticationStartAddress => _registerSet.BootloaderControl.Information.AuthenticationStartAddress;

        /// <summary>
        /// The EEPROM memory address where the EEPROM start
        /// </summary>
        public uint EepromStartAddress => _registerSet.BootloaderControl.Information.EepromStartAddress;

        /// <summary>
        /// The page number of the EEPROM start page
        /// </summary>
        public uint EepromStartPage => _registerSet.BootloaderControl.Information.EepromStartPage;

        /// <summary>
        /// The number of pages that the EEPROM are using
        /// </summary>
        public uint EepromPages => _registerSet.BootloaderControl.Information.EepromPages;

        /// <summary>
        /// Flag indicating if the device require authentication
        /// </summary>
        public bool FeatAuthentication => _registerSet.BootloaderControl.Information.FeatAuthentication;

        /// <summary>
        /// Flag indicating if the device require encryption
        /// </summary>
        public bool FeatEncryption => _registerSet.BootloaderControl.Information.FeatEncryption;

        /// <summary>
        /// Flag indicating if the device require checksum validation
        /// </summary>
        public bool FeatChecksumValidation => _registerSet.BootloaderControl.Information.FeatChecksumValidation;

        /// <summary>
        /// Flag indicating if the device supports functionality to write EEPROM
        /// </summary>
        public bool FeatWriteEeprom => _registerSet.BootloaderControl.Information.FeatWriteEeprom;

        /// <summary>
        /// Flag indicating if the devices has a true EEPROM
        /// </summary>
        public bool FeatTrueEeprom => _registerSet.BootloaderControl.Information.FeatTrueEeprom;

        /// <summary>
        /// Flag indicating if the device support feature for unlocking
        /// </summary>
        public bool FeatUnlocking => _registerSet.BootloaderControl.Information.FeatUnlocking;

        /// <summary>
        /// Flag indicating if the device support two-pass-secret scheme
        /// </summary>
        public bool FeatTwoPassSecret => _registerSet.BootloaderControl.Information.FeatTwoPassSecret;

        /// <summary>
        /// Flag indicating if the firmware has been authenticated
        /// </summary>
        public bool FlagAuthenticated => _registerSet.BootloaderControl.Information.FlagAuthenticated;

        /// <summary>
        /// Flag indicating if the application CRC are valid
        /// </summary>
        public bool FlagValidApplicationCRC => _registerSet.BootloaderControl.Information.FlagValidApplicationCRC;

        /// <summary>
        /// Flag indicating if the bootloader CRC are valid
        /// </summary>
        public bool FlagValidBootloaderCRC => _registerSet.BootloaderControl.Information.FlagValidBootloaderCRC;

        /// <summary>
        /// Flag indicating if the data integrity check is valid
        /// </summary>
        public bool FlagValidDataCRCs => _registerSet.BootloaderControl.Information.FlagValidDataCRCs;

        /// <summary>
        /// Flag indicating if a secret is required
        /// </summary>
        public bool FlagSecretRequired => _registerSet.BootloaderControl.Information.FlagSecretRequired;

        /// <summary>
        /// Flag indicating if the device is locked or not
        /// </summary>
        public bool FlagLocked => _registerSet.BootloaderControl.Information.FlagLocked;

        /// <summary>
        /// This signature can be used for authentication and places together the relevant data for this
        /// </summary>
        public byte[] DeviceIdSignature => new byte[0].Concat(_registerSet.DeviceID.Value).Concat(_registerSet.HardwareInfo.Value).ToArray(64);

        /// <summary>
        /// Get all the feature codes in one single operation
        /// </summary>
        public FeatureCodes Features => _registerSet.BootloaderControl.Information.Features;

        internal RegisterTypes.StateRegister.States BootloaderState => _registerSet.BmsState.State;

        internal RegisterTypes.CommandResponse Status => _registerSet.BootloaderStatus.LastResponse;


        /// <summary>
        /// Flag indicating if the device has a firmware update available
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        public bool HasUpdate
        {
            get
            {
                var currentVersion = _bootloader.FirmwareInfo.FirmwareVersion;

                return !FlagValidApplicationCRC || _bootloader.AvailableFirmwareFiles.Any(info => info.Version > currentVersion);
            }
        }

        /// <summary>
        /// Flag indicating if the device is able to auto-update (requires VendorId and ProductID is valid)
        /// </summary>
        public bool CanAutoUpdate => VendorID != 0 && ProductID != 0;

        internal IFileInformation[] GetAvailableFiles
        {
            get
            {
                if (VendorID != 0 || ProductID != 0)
                    return _bootloader.GetAvailableFiles;
                else return _bootloader.AllAvailableFirmwareFiles;
            }
        }

        internal IFileInformation LatestFirmware => GetAvailableFiles.Last();

        public override bool Equals(object obj)
        {
            var info = obj as FirmwareInformation;

            return info != null && info.VendorID == VendorID && info.ProductID == ProductID && Equals(info.HardwareRevision, HardwareRevision) && info.LatestFirmware.Equals(LatestFirmware) && info.GetAvailableFiles.SequenceEqual(GetAvailableFiles);
        }

        public override string ToString()
        {
            return $"FirmwareInformation: {VendorID:x4}:{ProductID:x4} (rev: {HardwareRevision} - v{FirmwareVersion} - {BootloaderState})";
        }

    }
}
