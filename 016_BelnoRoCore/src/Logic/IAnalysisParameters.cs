/*
 * Read-only view of one analysis setup. It holds identifying strings for the battery, charger,
 * dealer, customer and tester, the battery, charger and measurement parameter sets, version
 * strings, and report extras such as text and an image. Flags show whether the setup is a quick
 * test, was changed by the user, was clipped to device ratings, or carries customer data. Validate
 * takes the device's DeviceRatings, so checks can use the hardware ratings.
 */
using BelnoRo.Core.Devices;
using System;

namespace BelnoRo.Core.Logic
{
    public interface IAnalysisParameters
    {
        #region Analysis definition
        int DataVersion { get; }

        string Name { get; }

        string BatterySerial { get; }

        string ChargerSerial { get; }

        string DealerName { get; }

        string CustomerName { get; }

        string BikeName { get; }

        DateTime BatteryManufacturingDate { get; }
        #endregion
        #region Parameters

        /// <summary>
        /// The three parameter sets match IBatteryParameters, IChargerParameters and
        /// IMeasurementParameters, and the battery set itself lists charger and measurement entries
        /// of the same types.
        /// </summary>
        IBatteryParameters BatteryParams { get; }

        IChargerParameters ChargerParams { get; }

        IMeasurementParameters MeasurementParams { get; }

        bool ValidateProfile { get; }

        bool BasicMeasurment { get; }

        string SoftwareVersion { get; }

        string TesterFirmwareVersion { get; }

        string TesterIdentification { get; }

        string TesterChannel { get; }

        /// <summary>
        /// Additional text printed on report
        /// </summary>
        string AdditionalText { get; }

        /// <summary>
        /// Additional image data printed on report
        /// </summary>
        byte[] AdditionalImage { get; }

        bool HasAdditionalImage { get; }

        bool IsQuickTest { get; }

        bool UserModified { get; }

        bool ClippedToDeviceRatings { get; }

        bool HasCustomerInformation { get; }
        #endregion

        void Validate(DeviceRatings ratings);
    }
}
