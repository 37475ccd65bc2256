using System;
using System.Linq;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets
{
    /// <summary>
    /// The firmware information as read by one register walk; the values are copied when it is
    /// built, so a later readout does not change it.
    /// </summary>
    public class FirmwareInformation : IFirmwareInformation
    {
        internal FirmwareInformation(BootloaderRegisterSet registerSet)
        {
            var info = registerSet.BootloaderControl.Information;
            VendorID = registerSet.VendorID.Value;
            ProductID = registerSet.ProductID.Value;
            DeviceID = registerSet.DeviceID.Value;
            TeabKey = registerSet.AuthenticationData.Value;
            BMSState = registerSet.BmsState.State;
            FirmwareVersion = info.FirmwareVersion;
            HardwareRevision = (char)info.HardwareRevision;
            FlashSize = info.FlashSize;
            ApplicationSize = info.ApplicationSize;
            Pages = info.NumberOfPages;
            PageSize = info.PageSize;
            ApplicationStartPage = info.ApplicationStartPage;
            ApplicationStartAddress = info.ApplicationStartAddress;
        }

        public ushort VendorID { get; }
        public ushort ProductID { get; }
        public byte[] DeviceID { get; }
        public int FirmwareVersion { get; }
        public char HardwareRevision { get; }
        public uint FlashSize { get; }
        public uint ApplicationSize { get; }
        public uint Pages { get; }
        public uint PageSize { get; }
        public uint ApplicationStartPage { get; }
        public uint ApplicationStartAddress { get; }
        internal BootloaderStateRegister.States BMSState { get; }

        /// <summary>
        /// The device's TEA key from its authentication data; the firmware blocks are encrypted
        /// with it.
        /// </summary>
        internal byte[] TeabKey { get; }

        /// <summary>
        /// The authentication data is written (not erased flash, all 0xff).
        /// </summary>
        public bool AuthenticationPresent => TeabKey != null && TeabKey.Any(b => b != 0xff);

        public bool HasUpdate => Bootloader.HasUpdate(VendorID, ProductID, HardwareRevision, FirmwareVersion);

        /// <summary>
        /// Requires a valid vendor and product ID.
        /// </summary>
        public bool CanAutoUpdate => VendorID != 0 && ProductID != 0;

        /// <summary>
        /// The files for this device, sorted by name so the newest version comes last; without
        /// vendor and product ID every firmware file.
        /// </summary>
        public string[] GetAvailableFiles
            => (VendorID != 0 || ProductID != 0 ? Bootloader.GetAvailableFiles(this) : Bootloader.AllAvailableFirmwareFiles)
                .OrderBy(name => name, StringComparer.Ordinal).ToArray();

        public string GetLatestFirmware => GetAvailableFiles.LastOrDefault();

        public override bool Equals(object obj)
        {
            return obj is FirmwareInformation info && info.VendorID == VendorID && info.ProductID == ProductID
                   && info.HardwareRevision == HardwareRevision && info.FirmwareVersion == FirmwareVersion
                   && info.GetAvailableFiles.SequenceEqual(GetAvailableFiles);
        }

        public override int GetHashCode() => VendorID << 16 | ProductID;

        public override string ToString() => $"FirmwareInformation: {VendorID:x4}:{ProductID:x4} (rev: {HardwareRevision} - v{FirmwareVersion} - {BMSState})";
    }
}
