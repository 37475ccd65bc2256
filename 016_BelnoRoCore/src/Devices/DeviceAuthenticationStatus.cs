using System;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Defines authentication states.
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        /// Device is officially supported and authenticated.
        /// </summary>
        Successful,

        /// <summary>
        /// Device requires firmware update (Version smaller).
        /// </summary>
        InvalidFirmwareVersion,

        /// <summary>
        /// Device requires firmware update (Checksum changed).
        /// </summary>
        InvalidFirmwareChecksum,

        /// <summary>
        /// Device requires inverter update (version smaller).
        /// </summary>
        InvalidInverterVersion,

        /// <summary>
        /// Device requires inverter update (checksum changed).
        /// </summary>
        InvalidInverterChecksum,

        /// <summary>
        /// Calibration data is missing.
        /// </summary>
        CalibrationLost,

        /// <summary>
        /// Hash values have changed.
        /// </summary>
        InvalidEepromHash,

        /// <summary>
        /// Timed out authentication.
        /// </summary>
        AuthenticationTimedOut,

        /// <summary>
        /// The newest inverter is not true valid for this device version.
        /// The user either has the wrong device version or the wrong inverter firmware in the executable.
        /// </summary>
        InvalidInverterForDevice,

        /// <summary>
        /// The inverter HW version is unrecognized and thus the device is deemed invalid. 
        /// Device needs new firmware which can detect the inverter HW version.
        /// </summary>
        InvalidInverterHardwareVersion,

        /// <summary>
        /// License is invalid.
        /// </summary>
        InvalidLicense,

        /// <summary>
        /// All OK, but requires update.
        /// </summary>
        Updated,

        /// <summary>
        /// The device has no authentication, such as a bootloader in DFU mode.
        /// </summary>
        NotApplicable,
    }

    /// <summary>
    /// Defines device validity.
    /// </summary>
    public enum DeviceValidity
    {
        /// <summary>
        /// Device authentication is taking place.
        /// </summary>
        Authenticating,

        /// <summary>
        /// Invalid device. Don't use.
        /// </summary>
        InvalidDevice,

        /// <summary>
        /// Device is basic version or demo.
        /// </summary>
        BasicDevice,

        /// <summary>
        /// Device is professional version without limitations.
        /// </summary>
        ProfessionalDevice,

        /// <summary>
        /// The device has no validity, such as a bootloader in DFU mode.
        /// </summary>
        NotApplicable
    }
}
