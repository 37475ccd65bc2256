/*
 * Message levels spaced by ten, with PrintableInfo at 15 between Info and Warning.
 */
namespace DalteVo.Firmware.LibUpdate
{
    public enum MessageType
    {
        Debug = 0,
        Info = 10,
        PrintableInfo = 15,
        Warning = 20,
        Error = 30
    }
}
