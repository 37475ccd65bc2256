using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// What identifies the battery: the host's battery identification data.
    /// </summary>
    [System.Serializable]
    public class BmsIdentificationRegisterSet : IRegisterSet
    {
        public StringRegister ManufacturerName;
        public StringRegister DeviceName;
        public UInt16Register SerialNumber;
        public DateRegister ManufactureDate;
        public StringRegister DeviceChemistry;
        public VoltageRegister DesignVoltage;
        public CapacityRegister DesignCapacity;
        public BatteryModeRegister BatteryMode;
        public UInt16Register CycleCount;
        public UInt16Register VendorID;
        public UInt16Register ProductID;

        public BmsIdentificationRegisterSet(FENRETO bms)
        {
            const ReadMode mode = ReadMode.BatteryIdentification;
            ManufacturerName = new StringRegister(bms, Registers.ManufacturerName, mode, "Manufacturer");
            DeviceName = new StringRegister(bms, Registers.DeviceName, mode, "Device name");
            SerialNumber = new UInt16Register(bms, Registers.SerialNumber, mode, "Serial number");
            ManufactureDate = new DateRegister(bms, Registers.ManufactureDate, mode, "Manufacture date");
            DeviceChemistry = new StringRegister(bms, Registers.DeviceChemistry, mode, "Chemistry");
            DesignVoltage = new VoltageRegister(bms, Registers.DesignVoltage, mode, "Design voltage");
            DesignCapacity = new CapacityRegister(bms, Registers.DesignCapacity, mode, "Design capacity");
            BatteryMode = new BatteryModeRegister(bms, mode, "Battery mode");
            CycleCount = new UInt16Register(bms, Registers.CycleCount, mode, "Cycle count");
            VendorID = new UInt16Register(bms, Registers.VendorID, mode, "Vendor ID");
            ProductID = new UInt16Register(bms, Registers.ProductID, mode, "Product ID");
        }

        IRegisterSet[] IRegisterSet.GetRegisterSets => new IRegisterSet[] { this };
    }
}
