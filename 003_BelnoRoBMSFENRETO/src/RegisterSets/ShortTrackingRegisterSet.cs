using System.Linq;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Plugins;
using Id = BelnoRo.BMS.FENRETO.BmsDynamicDataProvider.DynamicIdentifier;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// The registers polled while tracking: the pack values, the cells, the BMS state and status.
    /// </summary>
    [System.Serializable]
    public class ShortTrackingRegisterSet : IRegisterSet
    {
        private const ushort FullyChargedFlag = 0x0020;
        private const ushort OverTemperatureFlag = 0x1000;

        private readonly FENRETO _bms;

        public VoltageRegister Voltage;
        public AmpereRegister Current;
        public TemperatureRegister Temperature;
        public CapacityRegister RemainingCapacity;
        public PercentageRegister AbsoluteStateOfCharge;
        public CellValuesRegister CellOcVoltages;
        public CellValuesRegister CellVoltages;
        public CellValuesRegister CellDischargeCapacities;
        public FlagRegister Status;
        public BmsStateRegister State;

        public ShortTrackingRegisterSet(FENRETO bms)
        {
            const ReadMode mode = ReadMode.Tracking;
            _bms = bms;
            Voltage = new VoltageRegister(bms, Registers.Voltage, mode, "Voltage") { Identifier = Id.Voltage };
            Current = new AmpereRegister(bms, Registers.Current, mode, "Current") { Identifier = Id.Current };
            Temperature = new TemperatureRegister(bms, Registers.Temperature, mode, "Temperature") { Identifier = Id.Temperature };
            RemainingCapacity = new CapacityRegister(bms, Registers.RemainingCapacity, mode, "Remaining capacity") { Identifier = Id.Remaining };
            AbsoluteStateOfCharge = new PercentageRegister(bms, Registers.AbsoluteStateOfCharge, mode, "Absolute state of charge") { Identifier = Id.AbsStateOfCharge };
            CellOcVoltages = new CellValuesRegister(bms, Registers.CellOcVoltages, mode, "Cell voltages (OC)", "V", 0.001);
            CellVoltages = new CellValuesRegister(bms, Registers.CellVoltages, mode, "Cell voltages", "V", 0.001);
            CellDischargeCapacities = new CellValuesRegister(bms, Registers.CellDischargeCapacities, mode, "Cell discharge capacities", "Ah", 0.001);
            Status = new FlagRegister(bms, Registers.BatteryStatus, mode, "Status");
            State = new BmsStateRegister(bms, mode, "BMS state");
        }

        IRegisterSet[] IRegisterSet.GetRegisterSets => new IRegisterSet[] { this };

        /// <summary>
        /// The tracking data of the last readout: one dynamic value per description of the plugin
        /// (NaN for a value not read), the pack values, the cell ranges and the status flags.
        /// </summary>
        internal BMSTrackingData CreateTrackingData()
        {
            var sources = new IDynamicDataSource[] { Voltage, Current, Temperature, RemainingCapacity, AbsoluteStateOfCharge }
                .Concat(CellOcVoltages.Cells.SelectMinMax(Id.CellMinOcVoltage, Id.CellMaxOcVoltage))
                .Concat(CellVoltages.Cells.SelectMinMax(Id.CellMinVoltage, Id.CellMaxVoltage))
                .Concat(CellDischargeCapacities.Cells.SelectMinMax(Id.CellMinDischargeCapacity, Id.CellMaxDischargeCapacity));
            return new BMSTrackingData(DynamicData.CreateFromOriginValues(_bms.DataDescription, sources.ToArray()))
            {
                Voltage = Voltage,
                Current = Current,
                Temperature = Temperature,
                RemainingCapacity = RemainingCapacity,
                CellVoltages = new MinMaxValue(CellVoltages.Value),
                CellCapacity = new MinMaxValue(CellDischargeCapacities.Value),
                FullyCharged = Status.RawReadValue == null ? (bool?)null : (Status.Value & FullyChargedFlag) != 0,
                ChargeOverTemperature = Status.RawReadValue == null ? (bool?)null : (Status.Value & OverTemperatureFlag) != 0,
                BmsState = State.Mode.ToString()
            };
        }
    }
}
