using System;
using System.IO;
using System.Linq;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker.RegisterSets
{
    /// <summary>
    /// The cable's firmware information as read by one register walk; the values are copied when it
    /// is built, so a later readout does not change it.
    /// </summary>
    public class FirmwareInformation : IFirmwareInformation
    {
        internal FirmwareInformation(UnlockRegisterSet registerSet)
        {
            VendorID = registerSet.VendorID.Value;
            ProductID = registerSet.ProductID.Value;
            HardwareRevision = (char)registerSet.HardwareRevision.Value;
            FirmwareVersion = registerSet.FirmwareVersion.Value;
            BMSState = (BMSStates)registerSet.BmsState.Value;
            DeviceID = registerSet.DeviceID.Value;
            DeviceIDEncoded = registerSet.DeviceIDEncoded.Value;
            TeabKey = registerSet.AuthenticationData.Value;
        }

        public ushort VendorID { get; }
        public ushort ProductID { get; }
        public int FirmwareVersion { get; }
        public char HardwareRevision { get; }
        public byte[] DeviceID { get; }

        /// <summary>
        /// The device ID as the cable encoded it with its TEA key, padded to whole blocks.
        /// </summary>
        internal byte[] DeviceIDEncoded { get; }

        /// <summary>
        /// The cable's TEA key from its authentication data.
        /// </summary>
        internal byte[] TeabKey { get; }

        internal BMSStates BMSState { get; }

        /// <summary>
        /// Without the firmware folder beside the program there is no update; the lookup in the
        /// firmware update library needs the folder.
        /// </summary>
        public bool HasUpdate => Directory.Exists(Path.Combine(Utils.ApplicationPath, SystemSettings.FirmwareFileLocation))
                                 && Bootloader.HasUpdate(VendorID, ProductID, HardwareRevision, FirmwareVersion);

        /// <summary>
        /// Requires a valid vendor and product ID.
        /// </summary>
        public bool CanAutoUpdate => VendorID != 0 && ProductID != 0;

        /// <summary>
        /// The newest firmware file for this cable (names sort by version), or null without one.
        /// </summary>
        internal string GetLatestFirmware => Bootloader.GetAvailableFiles(VendorID, ProductID, HardwareRevision, FirmwareVersion)
            .OrderBy(name => name, StringComparer.Ordinal).LastOrDefault();

        public override string ToString() => $"FirmwareInformation: {VendorID:x4}:{ProductID:x4} (rev: {HardwareRevision} - v{FirmwareVersion} - {BMSState})";
    }

    /// <summary>
    /// The state the cable's firmware reports in its BmsState register; 0 is its bootloader, as in
    /// the firmware update library.
    /// </summary>
    internal enum BMSStates
    {
        Bootloader = 0,
        SlaveControl = 1
    }
}
