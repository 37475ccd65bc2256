/*
 * Device error codes numbered implicitly from 0 in declared order, so ErrorNone is 0 and
 * ErrorUartFramingError is 16, while Offline sits apart at 10000. Inserting a member shifts every
 * number after it.
 */
namespace BelnoRo.Core.Devices
{
    public enum ErrorCode: int
    {
        ErrorNone, 
        ErrorLineUnknown, 
        ErrorLineUnlocked, 
        ErrorUnexpectedLineState, 
        ErrorVacZeroCrossing, 
        ErrorInvalidMeasurements, 
        ErrorAssert, 
        ErrorHardFault, 
        ErrorHighVoltageProtection, 
        ErrorSystemFault, 
        ErrorPiRequestFailed, 
        ErrorAdcSampleUnderrun, 
        ErrorZero,
        ErrorPowerSupply,
        ErrorNoCurrent,
        ErrorClockSource,
        ErrorUartFramingError,
        Offline=10000,
    }
}
