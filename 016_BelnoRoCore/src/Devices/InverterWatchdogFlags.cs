/*
 * Bit flags for inverter watchdog sources; each member is a distinct bit, so several combine in
 * one value.
 */
using System;

namespace BelnoRo.Core.Devices
{
    [Flags]
    public enum InverterWatchdogFlags
    {
        None = 0x00,
        Adc = 0x01,
        Fan = 0x02,
        Limits = 0x04,
        MainLoop = 0x08,
        AcLineSync = 0x10,
        PeriodSync = 0x20,
        InverterOn = 0x40,
        InverterPiControl = 0x80,
        InverterOff = 0x100
    }
}
