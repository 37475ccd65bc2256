using System.Runtime.InteropServices;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// The bootloader control register as the device sends it: packed, little endian, 64 bytes.
    /// Sizes and addresses are in bytes, pages are page numbers; the Feat*/Flag* values are the
    /// bits of Features.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BootloaderInformation
    {
        /// <summary>
        /// Major, minor.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        internal byte[] FirmwareVersion;
        internal FeatureCodes Features;
        internal uint FlashSize;
        internal uint ApplicationSize;
        internal uint EepromSize;
        internal uint NumberOfPages;
        internal uint PageSize;
        internal uint ApplicationStartPage;
        internal uint ApplicationEndPage;
        internal uint ApplicationStartAddress;
        internal uint ApplicationEndAddress;
        internal uint ApplicationPages;
        internal uint AuthenticationSize;
        internal uint AuthenticationStartAddress;
        internal uint EepromStartAddress;
        internal uint EepromStartPage;
        internal uint EepromPages;

        internal bool FeatAuthentication => Has(FeatureCodes.FeatAuthentication);
        internal bool FeatChecksumValidation => Has(FeatureCodes.FeatChecksumValidation);
        internal bool FeatEncryption => Has(FeatureCodes.FeatEncryption);
        internal bool FeatWriteEeprom => Has(FeatureCodes.FeatWriteEeprom);
        internal bool FeatTrueEeprom => Has(FeatureCodes.FeatTrueEeprom);
        internal bool FeatUnlocking => Has(FeatureCodes.FeatUnlocking);
        internal bool FeatTwoPassSecret => Has(FeatureCodes.FeatTwoPassSecret);
        internal bool FlagAuthenticated => Has(FeatureCodes.FlagAuthenticated);
        internal bool FlagValidApplicationCRC => Has(FeatureCodes.FlagValidApplicationCRC);
        internal bool FlagValidBootloaderCRC => Has(FeatureCodes.FlagValidBootloaderCRC);
        internal bool FlagValidDataCRCs => Has(FeatureCodes.FlagValidDataCRCs);
        internal bool FlagSecretRequired => Has(FeatureCodes.FlagSecretRequired);
        internal bool FlagLocked => Has(FeatureCodes.FlagLocked);

        private bool Has(FeatureCodes code) => (Features & code) == code;
    }
}
