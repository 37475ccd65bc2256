/*
 * Outcomes of an update. Success is 0 and therefore the default value.
 */
namespace DalteVo.Firmware.LibUpdate
{
    public enum UpdateResult
    {
        Success = 0,
        InvalidDevice = 1,
        CommunicationError = 2,
        ProgrammingFailure = 3,
        Busy = 4
    }
}
