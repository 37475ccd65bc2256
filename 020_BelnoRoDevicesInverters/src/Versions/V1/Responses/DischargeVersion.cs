using System;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using static BelnoRo.Core.Devices.InverterResponse;

namespace BelnoRo.Devices.Inverters.Versions.V1.Responses
{
    /// <summary>
    /// Represents the inverter's version number. The length of this response varies in terms of fields/magnitue of bytes, so we are stuck
    /// manually creating this serial response as the device sends a response when it starts looking for data, a pseudo "I'm ready to be polled" response,
    /// and do not see a response to the inverter version command.
    /// </summary>
    public class DischargeVersion : InverterResponse, IDischargerVersion
    {
        /// <summary>
        /// Indicates the hardware version.
        /// </summary>
        private const int HARDWARE_VERSION  = 0;

        /// <summary>
        /// Indicates the firmware version.
        /// </summary>
        private const int FIRMWARE_VERSION  = 1;

        /// <summary>
        /// Indicates the serial number of the inverter/discharger.
        /// </summary>
        private const int FIRMWARE_SERIAL   = 2;

        /// <summary>
        /// Boot-Loader card internal application code check sum
        /// </summary>
        private const int FIRMWARE_CHECKSUM = 6;

        /// <summary>
        /// The inverter type.
        /// </summary>
        private const int INVERTER_TYPE     = 7;

        /// <summary>
        /// Create an invalid version response.
        /// </summary>
        /// <param name="valid">Must be false.</param>
        private DischargeVersion(bool valid)
        {
            // This constructor only builds the invalid response. Valid has no setter here, so it
            // stays false by default.
            if (valid)
                throw new ArgumentException("cannot be true", nameof(valid));

            CheckSum = 0;
            SerialNumber = 0;
            RawFirmwareVersion = 0;
            InverterType = null;
            RawHardwareVersion = 0;
        }

        private DischargeVersion(
            byte hardwareVersion,
            byte firmwareVersion,
            ulong serialNumber, 
            ushort checkSum,
            string inverterType)
        {
            RawHardwareVersion = hardwareVersion;
            RawFirmwareVersion = firmwareVersion;
            SerialNumber       = serialNumber;
            CheckSum           = checkSum;
            InverterType       = inverterType;
            Valid              = true;
        }

        /// <summary>
        /// Parse the raw message from the inverter/discharger and return a data structure with the command information. 
        /// </summary>
        /// <param name="message">The message from the inverter.</param>
        /// <returns>The variable response type. This can have ANY data variability, and thus there is
        /// no base response as bits/command ids may be different for different responses.</returns>
        public static DischargeVersion ParseInverterResponse(string message)
        {
            // Hardware and firmware fields are required, so a missing or non-hex value makes the
            // whole response invalid. The serial number and checksum fall back to 0.
            DischargeVersion response;
            string[] values = GetValues(message);

            try
            {
                byte hardwareVersion    = Convert.ToByte(values[HARDWARE_VERSION], 16);
                byte firmwareVersion    = Convert.ToByte(values[FIRMWARE_VERSION], 16);
                // The checksum field is optional. Shorter messages give 0 rather than failing.
                ushort checkSum         = values.Length > FIRMWARE_CHECKSUM
                                          ? Convert.ToUInt16(values[FIRMWARE_CHECKSUM], 16)
                                          : (ushort)0;

                ulong serialNumber          = 0;

                // The serial number is built from four 16-bit hex fields, indexes 2 to 5, with the
                // first field most significant. For example, 0001,0002,0003,0004 gives
                // 0x0001000200030004.
                for (int i = FIRMWARE_SERIAL; i < FIRMWARE_SERIAL + 4; i++)
                {
                    ushort temp = 0;
                    // A missing or malformed field, including an index past the end, contributes 0
                    // instead of invalidating the response.
                    try
                    {
                        temp = Convert.ToUInt16(values[i], 16);
                    }
                    catch (Exception) { }

                    // i=2 shifts by 48 bits and i=5 by 0, so the four fields never overlap.
                    serialNumber |= ((ulong)temp) << (16 * (3 - (i - FIRMWARE_SERIAL)));
                }

                // The type is always reported as "BA500"; the message carries no type field that
                // is read.
                response = new DischargeVersion(hardwareVersion, firmwareVersion, serialNumber, checkSum, "BA500");
            }
            catch (Exception)
            {
                // Any parse failure gives the invalid response with all numbers 0 and InverterType
                // null.
                response = new DischargeVersion(false);
            }

            return response;
        }

        /// <summary>
        /// The discharger hardware version.
        /// </summary>
        public Version HardwareVersion => new Version(RawHardwareVersion, 0);
        
        /// <summary>
        /// The discharger hardware version.
        /// </summary>
        public ushort RawHardwareVersion { get; private set; }

        /// <summary>
        /// The discharger firmware version calculated from the <see cref="RawFirmwareVersion"/> property.
        /// </summary>
        public Version FirmwareVersion => new Version(RawFirmwareVersion, 0);

        /// <summary>
        /// The discharger model type.
        /// </summary>
        public string InverterType { get; private set; }

        /// <summary>
        /// The discharger firmware version.
        /// </summary>
        public ushort RawFirmwareVersion { get; private set; }
        
        /// <summary>
        /// The serial number of the inverter/discharger.
        /// </summary>
        public ulong SerialNumber { get; private set; }

        /// <summary>
        /// The MCU serial number; not available on this version.
        /// </summary>
        public ulong McuSerial { get; private set; }

        /// <summary>
        /// Returns the bootloader check sum.
        /// </summary>
        public uint CheckSum { get; private set; }

        /// <inheritdoc />
        public override bool Valid { get; } 

        /// <summary>
        /// Clone this status message.
        /// </summary>
        /// <returns>The cloned status message.</returns>
        public IDischargerVersion Clone()
        {
            // Shallow copy; all fields are value types or an immutable string.
            return (IDischargerVersion)MemberwiseClone();
        }
        
        /// <summary>
        /// Return a readable string of the content of this response.
        /// </summary>
        /// <returns>The set hex number as string.</returns>
        public override string ToString()
        {
            return Utils.Format(
                "Hardware: {0:x2} Firmware: v{1} Serial: {2}",
                RawHardwareVersion,
                FirmwareVersion,
                SerialNumber);
        }
    }
}
