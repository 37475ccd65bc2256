/*
 * Describes one vendor's master password entry for editing in a property grid. The vendor name and
 * vendor ID are shown read-only, with the ID in hex, and only the password can be changed. An
 * entry is built from a name and an ID, either directly or from a VendorSetting whose Manufacturer
 * gives the name.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using BelnoRo.Core.GUI.PropertyGrid;
using BelnoRo.Text.Localization;
using BelnoRo.BMS.FENRETO.GUI;

namespace BelnoRo.BMS.FENRETO.Settings
{
    [Serializable]
    [TypeConverter(typeof(MasterPasswordSettingsObjectConverter))]
    public class MasterPasswordSettings
    {
        /// <summary>
        /// Leaves Vendor and Password at their initial values and VendorID at 0.
        /// </summary>
        public MasterPasswordSettings()
        {
        }

        /// <summary>
        /// Takes the ID first but passes it second, after vendor.Manufacturer; a null vendor throws
        /// NullReferenceException.
        /// </summary>
        internal MasterPasswordSettings(ushort vid, VendorSetting vendor)
            : this(vendor.Manufacturer, vid)
        {
        }

        /// <summary>
        /// Create a new master password setting item
        /// </summary>
        /// <param name="vendor">vendor name</param>
        /// <param name="vid">bms' vendor id</param>
        public MasterPasswordSettings(
            string vendor, ushort vid)
        {
            Vendor = vendor;
            VendorID = vid;
        }

        [ReadOnly(true)]
        [LocalizedCategory(@"catManufacturingSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"nameVendor", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descVendor", "BelnoRo.BMS.FENRETO.Resource", false)]
        public string Vendor { get; set; } = "";

        [ReadOnly(true)]
        [TypeConverter(typeof(HexNumberTypeConverter<ushort>))]
        [LocalizedCategory(@"catManufacturingSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"nameVid", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descVid", "BelnoRo.BMS.FENRETO.Resource", false)]
        public ushort VendorID { get; set; }

        /// <summary>
        /// This is the only property without ReadOnly, so it is the only one the grid lets the user
        /// edit.
        /// </summary>
        [LocalizedCategory(@"catManufacturingSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePassword", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPassword", "BelnoRo.BMS.FENRETO.Resource", false)]
        public string Password { get; set; } = "";
    }
}
