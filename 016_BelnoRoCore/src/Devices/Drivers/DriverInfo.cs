/*
 * Describes one supported device driver and creates its instances: CreateDriverInstance builds the
 * Driver type by reflection, passing a DeviceInfo made from this description, the serial and the
 * shared ProductionSoftware flag, then applies DebugTracing.
 */
using System;

namespace BelnoRo.Core.Devices.Drivers
{
    public class DriverInfo
    {
        /// <summary>
        /// Shared by every DriverInfo and read only when an instance is created, so a change
        /// affects later instances only.
        /// </summary>
        internal static bool ProductionSoftware;

        public DriverInfo(int vendorId, int productID, string productString, string productName,
            ConnectionType connectionType, Type driver, Guid driverGuid, string driverVersion,
            DeviceRatings maxRatings)
        {
            VendorID = vendorId;
            ProductID = productID;
            ProductString = productString;
            ProductName = productName;
            ConnectionType = connectionType;
            Driver = driver;
            GUID = driverGuid;
            DriverVersion = driverVersion;
            MaximumDeviceRatings = maxRatings;
            DebugTracing = false;
        }

        public MeasurementDevice CreateDriverInstance(string serial)
        {
            var c = Activator.CreateInstance(Driver, new DeviceInfo(this, serial, ProductionSoftware)) as MeasurementDevice;
            // Also reached when Driver builds an object that is not a MeasurementDevice, since the
            // as cast then yields null.
            if (c == null)
                throw new InvalidOperationException(Utils.Format("Can't create a device driver of type {0}", Driver));

            c.DebugTrace(DebugTracing);

            return c;
        }

        public int VendorID { get; }
        public int ProductID { get; }
        public string ProductString { get; }
        public string ProductName { get; }
        public ConnectionType ConnectionType { get; }
        public Type Driver { get; }
        public Guid GUID { get; }
        public DeviceRatings MaximumDeviceRatings { get; set; }
        public bool DebugTracing { get; set; }
        public string DriverVersion { get; }
    }
}
