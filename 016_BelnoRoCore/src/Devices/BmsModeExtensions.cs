/*
 * Turns a BMS mode register value into a short label. The low four bits pick the communication
 * type name, or "unknown" when they match none of the listed cases. At most one flag abbreviation
 * is then appended in parentheses.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Class adding extensions to <see cref="BMSModeRegister"/>
    /// </summary>
    public static class BmsModeExtensions
    {
        /// <summary>
        /// Mask selecting the communication type bits of a <see cref="BMSModeRegister"/>
        /// </summary>
        private const BMSModeRegister CommTypeMask = (BMSModeRegister)0x0F;

        /// <summary>
        /// Converts a <see cref="BMSModeRegister"/> to a readable string
        /// </summary>
        public static string ToReadable(this BMSModeRegister mode)
        {
            var result = "unknown";

            // Masking keeps only the communication type bits, so a value that also carries flag
            // bits still matches its case.
            switch (mode & CommTypeMask)
            {
                case BMSModeRegister.I2CUseStopStart:
                    result = "I2C";
                    break;
                case BMSModeRegister.HDQ:
                    result = "HDQ";
                    break;
                case BMSModeRegister.I2CNoRegister:
                    result = "I2CNoReg";
                    break;
                case BMSModeRegister.I2CUseRestart:
                    result = "SMB";
                    break;
                case BMSModeRegister.BidirSerial:
                    result = "BidirSer";
                    break;
                case BMSModeRegister.Serial:
                    result = "Serial";
                    break;
            }

            var addInfo = new List<string>(5);
            // The else-if chain means only the first set flag is reported, checked in the order
            // SD, AD, BRK; with SD and AD both set, only "SD" is added.
            if (mode.HasFlag(BMSModeRegister.BMSStopDischarge)) addInfo.Add("SD");
            else if (mode.HasFlag(BMSModeRegister.BMSAddrDecrement)) addInfo.Add("AD");
            else if (mode.HasFlag(BMSModeRegister.BMSSerialSendBreak)) addInfo.Add("BRK");

            // For example, the I2C case with the SD flag set gives "I2C (SD)".
            if (addInfo.Any()) result += $" ({string.Join("|", addInfo)})";

            return result;
        }
    }
}
