using System;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// Identification registers of a battery as read from its BMS.
    /// </summary>
    public class BMSIdentificationData
    {
        public BMSIdentificationData(string manufacturerName, string deviceName, ushort serialNumber, DateTime manufactureDate,
            string deviceChemistry, double designVoltage, double designCapacity, bool mACapacity, ushort cycleCount,
            ushort vendorID, ushort productID)
        {
            ManufacturerName = manufacturerName;
            DeviceName = deviceName;
            SerialNumber = serialNumber;
            ManufactureDate = manufactureDate;
            DeviceChemistry = deviceChemistry;
            DesignVoltage = designVoltage;
            DesignCapacity = designCapacity;
            IsmACapacity = mACapacity;
            CycleCount = cycleCount;
            VendorID = vendorID;
            ProductID = productID;
        }

        public string ManufacturerName { get; }
        public string DeviceName { get; }
        public ushort SerialNumber { get; }
        public DateTime ManufactureDate { get; }
        public string DeviceChemistry { get; }
        public double DesignVoltage { get; }
        public double DesignCapacity { get; }
        public bool IsmACapacity { get; }
        public ushort CycleCount { get; }
        public ushort VendorID { get; }
        public ushort ProductID { get; }
    }
}
