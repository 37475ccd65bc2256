using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;

namespace BelnoRo.BMS.EvvaVex.RegisterSets {
	/// <summary>
	/// Full register set for one-off reads; fields marked PrintSettingsProperty are tied to print
	/// settings, by field name or by the PropertyName given.
	/// </summary>
	[System.Serializable]
	public class BmsRegisterSet : IRegisterSet {
		public FlagRegister ManufacturerAccess;

		public FlagRegister RemainingCapacityAlarm;
		public FlagRegister RemainingTimeAlarm;
		[PrintSettingsProperty]
		public BatteryModeRegister BatteryMode;

		public UInt16Register AtRate;
		/// <summary>
		/// PropertyName links this field to the print setting "PrintMinutesTillFull" instead of one
		/// named after the field.
		/// </summary>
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
		/// <summary>
		/// No PrintSettingsProperty here, so relative state of charge is not tied to a print
		/// setting while the absolute value is.
		/// </summary>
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

		public BmsRegisterSet(EvvaVex bms) {
			ManufacturerAccess = new FlagRegister(bms, Registers.ManufacturerAccess, ReadMode.Single | ReadMode.Extended, Resource.ManufacturerAccess);

			RemainingCapacityAlarm = new FlagRegister(bms, Registers.RemainingCapacityAlarm, ReadMode.Single | ReadMode.Extended, Resource.RemainingCapacityAlarm);
			RemainingTimeAlarm = new FlagRegister(bms, Registers.RemainingTimeAlarm, ReadMode.Single | ReadMode.Extended, Resource.RemainingTimeAlarm);
			// BatteryMode, Temperature, Voltage, Current and RemainingCapacity also carry Cyclic;
			// the remaining registers are read only on single or extended reads.
			BatteryMode = new BatteryModeRegister(bms, ReadMode.Single | ReadMode.Cyclic | ReadMode.Extended, Resource.BatteryMode);

			// AtRate and AtRateOk pass a literal label instead of a Resource text, so their label
			// is not localized.
			AtRate = new UInt16Register(bms, Registers.AtRate, ReadMode.Single | ReadMode.Extended, "AtRate");
			AtRateTimeToFull = new Int16Register(bms, Registers.AtRateTimeToFull, ReadMode.Single | ReadMode.Extended, Resource.MinutesTillFull);
			AtRateTimeToEmpty = new Int16Register(bms, Registers.AtRateTimeToEmpty, ReadMode.Single | ReadMode.Extended, Resource.MinutesTillEmpty);
			AtRateOk = new Int16Register(bms, Registers.AtRateOk, ReadMode.Single | ReadMode.Extended, "AtRateOk");
			Temperature = new TemperatureRegister(bms, Registers.Temperature, ReadMode.Single | ReadMode.Cyclic | ReadMode.Extended,
				Resource.Temperature);
			Voltage = new VoltageRegister(bms, Registers.Voltage, ReadMode.Single | ReadMode.Cyclic | ReadMode.Extended,
				Resource.Voltage);
			Current = new AmpereRegister(bms, Registers.Current, ReadMode.Single | ReadMode.Cyclic | ReadMode.Extended, Resource.Current);
			AverageCurrent = new AmpereRegister(bms, Registers.AverageCurrent, ReadMode.Single | ReadMode.Extended, Resource.AverageCurrent);
			RelativeStateOfCharge = new PercentageRegister(bms, Registers.RelativeStateOfCharge, ReadMode.Single | ReadMode.Extended,
				Resource.RelativeStateOfCharge);
			AbsoluteStateOfCharge = new PercentageRegister(bms, Registers.AbsoluteStateOfCharge, ReadMode.Single | ReadMode.Extended,
				Resource.AbsoluteStateOfCharge);
			RemainingCapacity = new CapacityRegister(bms, Registers.RemainingCapacity, ReadMode.Single | ReadMode.Cyclic | ReadMode.Extended,
				Resource.RemainingCapacityAh, Resource.RemainingCapacityWh);
			FullChargeCapacity = new CapacityRegister(bms, Registers.FullChargeCapacity, ReadMode.Single | ReadMode.Extended,
				Resource.FullChargedCapacityAh, Resource.FullChargedCapacityWh);
			RunTimeToEmpty = new UInt16Register(bms, Registers.RunTimeToEmpty, ReadMode.Single | ReadMode.Extended, Resource.RuntimeTillEmpty);
			AverageTimeToEmpty = new Int16Register(bms, Registers.AverageTimeToEmpty, ReadMode.Single | ReadMode.Extended, Resource.AverageTimeToEmpty);
			AverageTimeToFull = new Int16Register(bms, Registers.AverageTimeToFull, ReadMode.Single | ReadMode.Extended, Resource.AverageTimeToFull);

			// Registers with Cache hold values such as design data, identity strings and cycle
			// count, which may be served from cache instead of re-read.
			ChargingCurrent = new AmpereRegister(bms, Registers.ChargingCurrent, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.AdvicedChargeCurrent);
			ChargingVoltage = new VoltageRegister(bms, Registers.ChargingVoltage, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.AdvicedChargeVoltage);
			CycleCount = new UInt16Register(bms, Registers.CycleCount, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.CycleCount);
			DesignCapacity = new CapacityRegister(bms, Registers.DesignCapacity, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.DesignedCapacityAh, Resource.DesignedCapacityWh);
			DesignVoltage = new VoltageRegister(bms, Registers.DesignVoltage, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.DesignedVoltage);
			// BmsProtocolRegister takes no register address, so BmsVersion and
			// BmsConfigRegisterSet.Protocol are built the same way apart from read modes and
			// label.
			BmsVersion = new BmsProtocolRegister(bms, ReadMode.Single | ReadMode.Cache | ReadMode.Extended, Resource.BMSVersion);
			ManufactureDate = new DateRegister(bms, Registers.ManufactureDate, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.ManufacturerDate);
			SerialNumber = new FlagRegister(bms, Registers.SerialNumber, ReadMode.Single | ReadMode.Cache | ReadMode.Extended, Resource.SerialNum);
			ManufacturerName = new StringRegister(bms, Registers.ManufacturerName, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.ManufacturerName);
			DeviceName = new StringRegister(bms, Registers.DeviceName, ReadMode.Single | ReadMode.Cache | ReadMode.Extended, Resource.DeviceName);
			DeviceChemistry = new StringRegister(bms, Registers.DeviceChemistry, ReadMode.Single | ReadMode.Cache | ReadMode.Extended,
				Resource.DeviceChemistry);
		}

		IRegisterSet[] IRegisterSet.GetRegisterSets {
			get { return new IRegisterSet[] {this}; }
		}
	}
}
