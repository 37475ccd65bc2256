using System;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Base of the text replies of the inverters. A reply starts with its type letter; its fields
    /// follow as hexadecimal numbers separated by commas.
    /// </summary>
    public abstract class InverterResponse
    {
        public abstract bool Valid { get; }

        public bool IsStatusResponse => this is IDischargerStatus;
        public bool IsVersionResponse => this is IDischargerVersion;
        public bool IsBootloaderResponse => this is IDischargerBootloader;
        public bool IsHardwareInfoResponse => this is IDischargerHardwareInfo;

        /// <summary>
        /// Tells the reply's type from its first letter and gives the text after it; an empty reply
        /// or an unknown letter (EEPROM event, unknown event, invalid command) throws.
        /// </summary>
        public static InverterResponseType ValidateResponse(string response, out string message)
        {
            if (string.IsNullOrEmpty(response)) throw new InvalidResponseException("Empty inverter response");

            message = response.Substring(1);
            switch (response[0])
            {
                case 'S': return InverterResponseType.StatusResponse;
                case 'V': return InverterResponseType.VersionResponse;
                case 'B': return InverterResponseType.BootloaderResponse;
                case 'L':
                case 'G': return InverterResponseType.DebugLine;
                default: throw new InvalidResponseException(Utils.Format("Unknown inverter response: {0}", response));
            }
        }

        public static string[] GetValues(string message)
        {
            string[] values = message.Split(',');
            for (int i = 0; i < values.Length; i++) values[i] = values[i].Trim();
            return values;
        }

        /// <summary>
        /// A flag field is set when its number is not zero.
        /// </summary>
        public static bool IsTrue(string value) => HexToInt(value) != 0;

        public static int HexToInt(string value) => Convert.ToInt32(value, 16);
        public static byte HexToByte(string value) => Convert.ToByte(value, 16);
        public static ushort HexToUshort(string value) => Convert.ToUInt16(value, 16);
        public static uint HexToUint(string value) => Convert.ToUInt32(value, 16);
    }
}
