using System;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Combined bit fields. Bits 0 to 2 form a 3-bit mode code, not independent flags. For example,
    /// 3 is I2CNoRegister and is not HDQ plus I2CUseStopStart. Test the mode by masking with 7 and
    /// comparing, not with HasFlag. Bit 3 is unused. Bits 4 to 6 are independent options.
    /// </summary>
    [Flags]
    public enum BMSModeRegister
    {
        /// <summary>
        /// Nothing defined in EEPROM.
        /// </summary>
        None                =    0,

        /// <summary>
        /// Bidirectional I2C controller choosing stop start.
        /// </summary>
        I2CUseStopStart     =    1 << 0,

        /// <summary>
        /// HDQ Controller.
        /// </summary>
        HDQ                 =    1 << 1,

        /// <summary>
        /// Bidirectional I2C controller not choosing any particular mode, 
        /// therefore assuming no register is present. Works only for reading.
        /// </summary>
        I2CNoRegister       =    1 << 0 | 1 << 1,

        /// <summary>
        /// Bidirectional I2C controller excepting restart conditions instead of
        /// stop start conditions.
        /// </summary>
        I2CUseRestart       =    1 << 2,

        /// <summary>
        /// Bidrectional serial.
        /// </summary>
        BidirSerial         =    1 << 0 | 1 << 2,

        /// <summary>
        /// Regular serial.
        /// </summary>
        Serial              =    1 << 1 | 1 << 2,

        /// <summary>
        /// Executes a stop on the bidir i2c port of the battery before discharge
        /// and a start afterwards (named BMS_I2C_STOP_DCH in firmware).
        /// </summary>
        BMSStopDischarge    =    1 << 4,

        /// <summary>
        /// Tells to use SAD+R at read, and SAD+W when reading from the bus with falling address.
        /// </summary>
        BMSAddrDecrement    =    1 << 5,

        /// <summary>
        /// When marked as msbr, but not as HDQ, use serial communication and send a break to reset the battery for 1200 us.
        /// Up until 300us must not communicate with the battery.
        /// </summary>
        BMSSerialSendBreak  =    1 << 6,

        /// <summary>
        /// Transfers framed by the CAN converter's hardware (bit value chosen: not in the code)
        /// </summary>
        Hardware            =    1 << 3,

        /// <summary>
        /// Bus clock of 53 kbit/s for the cable adapter (bit value chosen: not in the code)
        /// </summary>
        Mode_53Kbit         =    1 << 7,
    }
}
