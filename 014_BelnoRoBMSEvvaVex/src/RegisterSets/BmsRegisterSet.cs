/*
 * Gathers the EvvaVex battery registers into one serializable set. Each register is built against
 * the given device with a display label and the read modes under which it is fetched. Every
 * register here carries BatteryIdentification and All, so an identification or full read covers
 * the whole set. PrintSettingsProperty marks the fields that take part in print settings, and
 * three of them name their setting through PropertyName. The set reports only itself through
 * GetRegisterSets.
 */
using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;

namespace BelnoRo.BMS.EvvaVex.RegisterSets {
	[System.Serializable]
	public class BmsRegisterSet : IRegisterSet {
		/// <summary>
		/// Fields without PrintSettingsProperty, such as this one, still get read modes but carry
		/// no print setting marker.
		/// </summary>
		public FlagRegister ManufacturerAccess;

		public FlagRegister RemainingCapacityAlarm;
		public FlagRegister RemainingTimeAlarm;
		[PrintSettingsProperty]
		public BatteryModeRegister BatteryMode;

		public UInt16Register AtRate;
		[PrintSettingsProperty(PropertyName = "PrintMinutesTillFull")]
		public Int16Register AtRateTimeToFull;
		[PrintSettingsProperty(PropertyName = "PrintMinutesTillEmpty")]
		public Int16Register AtRateTimeToEmpty;
		public Int16Register AtRateOk;

		[PrintSettingsProperty]
		public TemperatureRegister Temperature;
		[PrintSettingsProperty]
		public VoltageRegister Voltage;
		[PrintSettingsProperty]
		public AmpereRegister Current;
		[PrintSettingsProperty]
		public AmpereRegister AverageCurrent;
		public PercentageRegister RelativeStateOfCharge;
		[PrintSettingsProperty]
		public PercentageRegister AbsoluteStateOfCharge;
		[PrintSettingsProperty]
		public CapacityRegister RemainingCapacity;
		[PrintSettingsProperty(PropertyName = "PrintFullChargedCapacity")]
		public CapacityRegister FullChargeCapacity;
		[PrintSettingsProperty]
		public UInt16Register RunTimeToEmpty;
		[PrintSettingsProperty]
		public Int16Register AverageTimeToEmpty;
		[PrintSettingsProperty]
		public Int16Register AverageTimeToFull;

		public AmpereRegister ChargingCurrent;
		public VoltageRegister ChargingVoltage;

		[PrintSettingsProperty]
		public UInt16Register CycleCount;
		public CapacityRegister DesignCapacity;
		public VoltageRegister DesignVoltage;
		public BmsProtocolRegister BmsVersion;
		public DateRegister ManufactureDate;
		public FlagRegister SerialNumber;
		public StringRegister ManufacturerName;
		public StringRegister DeviceName;
		public StringRegister DeviceChemistry;

		/// <summary>
		/// Every register is bound to the same bms instance. The Registers value picks the register
		/// address, and the ReadMode mask decides in which reads it is included.
		/// </summary>
		public BmsRegisterSet(EvvaVex bms) {
			ManufacturerAccess = new FlagRegister(bms, Registers.ManufacturerAccess, ReadMode.BatteryIdentification | ReadMode.All, Resource.ManufacturerAccess);

			RemainingCapacityAlarm = new FlagRegister(bms, Registers.RemainingCapacityAlarm, ReadMode.BatteryIdentification | ReadMode.All, Resource.RemainingCapacityAlarm);
			RemainingTimeAlarm = new FlagRegister(bms, Registers.RemainingTimeAlarm, ReadMode.BatteryIdentification | ReadMode.All, Resource.RemainingTimeAlarm);
			// BatteryMode, Temperature, Voltage, Current and RemainingCapacity also carry Tracking;
			// the remaining registers are read only on identification or full reads.
			BatteryMode = new BatteryModeRegister(bms, ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All, Resource.BatteryMode);

			// AtRate and AtRateOk use fixed literal labels rather than Resource entries.
			AtRate = new UInt16Register(bms, Registers.AtRate, ReadMode.BatteryIdentification | ReadMode.All, "AtRate");
			AtRateTimeToFull = new Int16Register(bms, Registers.AtRateTimeToFull, ReadMode.BatteryIdentification | ReadMode.All, Resource.MinutesTillFull);
			AtRateTimeToEmpty = new Int16Register(bms, Registers.AtRateTimeToEmpty, ReadMode.BatteryIdentification | ReadMode.All, Resource.MinutesTillEmpty);
			AtRateOk = new Int16Register(bms, Registers.AtRateOk, ReadMode.BatteryIdentification | ReadMode.All, "AtRateOk");
			Temperature = new TemperatureRegister(bms, Registers.Temperature, ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All,
				Resource.Temperature);
			Voltage = new VoltageRegister(bms, Registers.Voltage, ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All,
				Resource.Voltage);
			Current = new AmpereRegister(bms, Registers.Current, ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All, Resource.Current);
			AverageCurrent = new AmpereRegister(bms, Registers.AverageCurrent, ReadMode.BatteryIdentification | ReadMode.All, Resource.AverageCurrent);
			RelativeStateOfCharge = new PercentageRegister(bms, Registers.RelativeStateOfCharge, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.RelativeStateOfCharge);
			AbsoluteStateOfCharge = new PercentageRegister(bms, Registers.AbsoluteStateOfCharge, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.AbsoluteStateOfCharge);
			RemainingCapacity = new CapacityRegister(bms, Registers.RemainingCapacity, ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All,
				Resource.RemainingCapacityAh, Resource.RemainingCapacityWh);
			FullChargeCapacity = new CapacityRegister(bms, Registers.FullChargeCapacity, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.FullChargedCapacityAh, Resource.FullChargedCapacityWh);
			RunTimeToEmpty = new UInt16Register(bms, Registers.RunTimeToEmpty, ReadMode.BatteryIdentification | ReadMode.All, Resource.RuntimeTillEmpty);
			AverageTimeToEmpty = new Int16Register(bms, Registers.AverageTimeToEmpty, ReadMode.BatteryIdentification | ReadMode.All, Resource.AverageTimeToEmpty);
			AverageTimeToFull = new Int16Register(bms, Registers.AverageTimeToFull, ReadMode.BatteryIdentification | ReadMode.All, Resource.AverageTimeToFull);

			// The registers below hold values such as design data, identity strings and cycle
			// count.
			ChargingCurrent = new AmpereRegister(bms, Registers.ChargingCurrent, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.AdvicedChargeCurrent);
			ChargingVoltage = new VoltageRegister(bms, Registers.ChargingVoltage, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.AdvicedChargeVoltage);
			CycleCount = new UInt16Register(bms, Registers.CycleCount, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.CycleCount);
			DesignCapacity = new CapacityRegister(bms, Registers.DesignCapacity, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.DesignedCapacityAh, Resource.DesignedCapacityWh);
			DesignVoltage = new VoltageRegister(bms, Registers.DesignVoltage, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.DesignedVoltage);
			// BmsVersion reuses BmsProtocolRegister, which also takes no Registers value, the same
			// type that BmsConfigRegisterSet uses for Protocol.
			BmsVersion = new BmsProtocolRegister(bms, ReadMode.BatteryIdentification | ReadMode.All, Resource.BMSVersion);
			ManufactureDate = new DateRegister(bms, Registers.ManufactureDate, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.ManufacturerDate);
			SerialNumber = new FlagRegister(bms, Registers.SerialNumber, ReadMode.BatteryIdentification | ReadMode.All, Resource.SerialNum);
			ManufacturerName = new StringRegister(bms, Registers.ManufacturerName, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.ManufacturerName);
			DeviceName = new StringRegister(bms, Registers.DeviceName, ReadMode.BatteryIdentification | ReadMode.All, Resource.DeviceName);
			DeviceChemistry = new StringRegister(bms, Registers.DeviceChemistry, ReadMode.BatteryIdentification | ReadMode.All,
				Resource.DeviceChemistry);
		}

		/// <summary>
		/// Returns a one-element array holding only this set.
		/// </summary>
		IRegisterSet[] IRegisterSet.GetRegisterSets {
			get { return new IRegisterSet[] {this}; }
		}
	}
}
