using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.Settings
{
    /// <summary>
    /// What the plugin knows of a battery vendor: the commands only its service staff may run, the
    /// seed of the day password and the hash of its master password, which the user enters in the
    /// plugin settings.
    /// </summary>
    internal class VendorSetting
    {
        private readonly string _masterPasswordHash;

        internal VendorSetting(string manufacturer, string password, string masterPasswordHash, params BmsCommand[] commands)
        {
            Manufacturer = manufacturer;
            Password = password;
            _masterPasswordHash = masterPasswordHash;
            Commands = commands;
        }

        internal string Manufacturer { get; }

        /// <summary>
        /// The seed the UI derives the day password from.
        /// </summary>
        internal string Password { get; }

        internal BmsCommand[] Commands { get; }

        /// <summary>
        /// True when the SHA-256 of the password is the vendor's master password hash.
        /// </summary>
        internal bool ValidateMasterPassword(string masterPassword) =>
            !string.IsNullOrEmpty(masterPassword) && Utils.GenerateSHA256Hash(masterPassword) == _masterPasswordHash;
    }

    /// <summary>
    /// The vendors by their BMS vendor ID. The seed and the hash are placeholders in this copy.
    /// </summary>
    internal static class VendorSettingsMapping
    {
        private static readonly Dictionary<ushort, VendorSetting> Vendors = new Dictionary<ushort, VendorSetting>
        {
            {
                0x0001, new VendorSetting("Northwind Labs", "VENDOR_SEED_PLACEHOLDER", "MASTER_PASSWORD_HASH_PLACEHOLDER",
                    BmsCommand.EraseEventLog, BmsCommand.GotoTransportMode, BmsCommand.RestartFirmware)
            }
        };

        /// <summary>
        /// One empty master password entry per vendor, new on every call.
        /// </summary>
        internal static IEnumerable<MasterPasswordSettings> Defaults => Vendors.Select(v => new MasterPasswordSettings(v.Key, v.Value));

        internal static bool GetVendorSettings(ushort vid, out VendorSetting settings) => Vendors.TryGetValue(vid, out settings);
    }
}
