/*
 * Internal firmware file kinds: plain binary, plus two encrypted binary variants.
 */
namespace DalteVo.Firmware.LibUpdate.Providers
{
    internal enum FileType
    {
        Binary,
        XteaBinary,
        AesBinary
    }
}
