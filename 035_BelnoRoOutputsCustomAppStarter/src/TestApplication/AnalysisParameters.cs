/*
 * Supplies fixed sample analysis parameters, with placeholder text for names and serials and
 * sample battery, charger and measurement parameter objects. Properties without initializers keep
 * their defaults of false, 0 or null, and Validate does nothing. When this object serves as the
 * parameters, {device_id} and {channel_id} resolve to the literal texts given for
 * TesterIdentification and TesterChannel.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using System;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class AnalysisParameters : IAnalysisParameters  // dummy class implementing IAnalysisParameters
    {
        public int DataVersion { get; }
        public bool BasicMeasurment { get; }
        public bool HasAdditionalImage { get; }
        public bool IsQuickTest { get; }
        public bool UserModified { get; }
        public bool ClippedToDeviceRatings { get; }
        public void Validate(DeviceRatings ratings)
        {
        }

        public string Name { get; } = "Test Parameters";
        public string BatterySerial { get; } = "Battery Serial";
        public string ChargerSerial { get; } = "Charger Serial";
        public string DealerName { get; } = "Dealer Name";
        public string CustomerName { get; } = "Customer Name";
        public bool HasCustomerInformation { get; }
        public string BikeName { get; } = "Bike Name";
        /// <summary>
        /// Evaluated when each instance is constructed, so every object carries the date it was
        /// created.
        /// </summary>
        public DateTime BatteryManufacturingDate { get; } = DateTime.Today;
        public IBatteryParameters BatteryParams { get; } = new BatteryParameters();
        public IChargerParameters ChargerParams { get; } = new ChargerParameters();
        public IMeasurementParameters MeasurementParams { get; } = new MeasurementParameters();
        public bool ValidateProfile { get; } = true;
        public string SoftwareVersion { get; } = Utils.GetAssemblyVersion();
        public string TesterFirmwareVersion { get; } = "v1.0";
        public string TesterIdentification { get; } = "Tester Identification";
        public string TesterChannel { get; } = "Tester Channel";
        public string AdditionalText { get; } = "Additional Text";
        /// <summary>
        /// Empty rather than null, so code reading the image bytes sees length zero.
        /// </summary>
        public byte[] AdditionalImage { get; } = new byte[0];
    }
}
