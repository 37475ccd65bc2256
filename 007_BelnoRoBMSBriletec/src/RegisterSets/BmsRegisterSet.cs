/*
 * Gathers the registers read from a Briletec BMS during tests into one serializable set. The
 * constructor builds every register up front, giving each its address from Registers, a read mode
 * and a label from Resource, so no field is left null after construction. Ten fields carry
 * PrintSettingsProperty and the rest are plain public fields. GetRegisterSets hands the whole set
 * out as a one-element array.
 */
using System;
using BelnoRo.BMS.Briletec.RegisterTypes;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterSets
{
  /// <summary>
  /// Defines the common register-set looked at when conducting BMS tests.
  /// </summary>
  [Serializable]
  // ReSharper disable once InconsistentNaming
  public class BmsRegisterSet : IRegisterSet
  {
    #region registers
    [PrintSettingsProperty]
    public TemperatureRegister Temperature;

    [PrintSettingsProperty]
    public VoltageRegister Voltage;

    [PrintSettingsProperty]
    public AmpereRegister Current;

    [PrintSettingsProperty]
    public PercentageRegister RelativeStateOfCharge;

    [PrintSettingsProperty]
    public CapacityRegister RemainingCapacity;

    /// <summary>
    /// Unlike RemainingCapacity, this capacity register carries no PrintSettingsProperty.
    /// </summary>
    public CapacityRegister FullChargeCapacity;

    [PrintSettingsProperty]
    public UInt16Register CycleCount;

    public CapacityRegister DesignCapacity;
    public VoltageRegister DesignVoltage;

    /// <summary>
    /// ManufactureDate is a DateRegister, SerialNumber a plain 16-bit number, and the three name
    /// registers below are StringRegisters that read a 33-byte block made of a length byte followed
    /// by ASCII text.
    /// </summary>
    public DateRegister ManufactureDate;
    public UInt16Register SerialNumber;

    public StringRegister ManufacturerName;
    public StringRegister DeviceName;
    public StringRegister FirmwareVersion;

    public VoltageRegister BatteryFullVoltage;
    public VoltageRegister BatteryEmptyVoltage;
    public VoltageRegister BatteryCutOffVoltage;

    /// <summary>
    /// Cut-off thresholds come in set/reset pairs; the resets for the discharge overload current
    /// and the low battery voltage are declared further down, at addresses 0xAE and 0xAD.
    /// </summary>
    public VoltageRegister ChargeOverVoltageCutOffVoltageSet;
    public VoltageRegister ChargeOverVoltageCutOffVoltageReset;
    public AmpereRegister ChargeOverloadCurrentCutOff;
    public AmpereRegister DischargeOverloadCurrentCutOffSet;
    public TemperatureRegister OverTemperatureCutOffSet;
    public TemperatureRegister OverTemperatureCutOffReset;

    /// <summary>
    /// Built with no address, read mode or label, unlike the other fields, so nothing in this class
    /// ties it to Registers.LastCutOffReason (0xAA).
    /// </summary>
    [PrintSettingsProperty]
    public LastCutOffReason LastCutOffReason;

    [PrintSettingsProperty]
    public UInt16Register NumberOfChargeEvent;

    [PrintSettingsProperty]
    public Last10CutOffReasons Last10CutOffReasons;

    public VoltageRegister BatteryLowVoltageCutOffReset;
    public AmpereRegister DischargeOverloadCurrentCutOffReset;

    [PrintSettingsProperty]
    public UInt16Register ReadInput;
    #endregion

    #region construction
    public BmsRegisterSet()
    {
      // This first block uses ReadMode.ReadAlways except for RelativeStateOfCharge,
      // FullChargeCapacity and ManufacturerName. Every register from BatteryFullVoltage onward
      // uses ReadMode.BatteryIdentification.
      Temperature = new TemperatureRegister(Registers.Temperature, ReadMode.ReadAlways, Resource.Temperature);
      Voltage = new VoltageRegister(Registers.Voltage, ReadMode.ReadAlways, Resource.Voltage);
      Current = new AmpereRegister(Registers.Current, ReadMode.ReadAlways, Resource.Current);

      RelativeStateOfCharge = new PercentageRegister(Registers.RelativeStateOfCharge, ReadMode.BatteryIdentification, Resource.RelativeStateOfCharge);
      RemainingCapacity = new CapacityRegister(Registers.RemainingCapacity, ReadMode.ReadAlways, Resource.RemainingCapacityAh);
      FullChargeCapacity = new CapacityRegister(Registers.FullChargeCapacity, ReadMode.BatteryIdentification, Resource.FullChargedCapacityAh);

      CycleCount = new UInt16Register(Registers.CycleCount, ReadMode.ReadAlways, Resource.CycleCount);

      DesignCapacity = new CapacityRegister(Registers.DesignCapacity, ReadMode.ReadAlways, Resource.DesignedCapacityAh);
      DesignVoltage = new VoltageRegister(Registers.DesignVoltage, ReadMode.ReadAlways, Resource.DesignedVoltage);

      ManufactureDate = new DateRegister(Registers.ManufactureDate, ReadMode.ReadAlways, Resource.ManufacturerDate);
      SerialNumber = new UInt16Register(Registers.SerialNumber, ReadMode.ReadAlways, Resource.SerialNum);

      ManufacturerName = new StringRegister(Registers.ManufacturerName, ReadMode.BatteryIdentification, Resource.ManufacturerName);
      DeviceName = new StringRegister(Registers.DeviceName, ReadMode.ReadAlways, Resource.DeviceName);
      FirmwareVersion = new StringRegister(Registers.FirmwareVersion, ReadMode.ReadAlways, Resource.FiwmareVersion);

      BatteryFullVoltage = new VoltageRegister(Registers.BatteryFullVoltage, ReadMode.BatteryIdentification, Resource.BatteryFullVoltage);
      BatteryEmptyVoltage = new VoltageRegister(Registers.BatteryEmptyVoltage, ReadMode.BatteryIdentification, Resource.BatteryEmptyVoltage);
      BatteryCutOffVoltage = new VoltageRegister(Registers.BatteryCutOffVoltage, ReadMode.BatteryIdentification, Resource.BatteryCutOffVoltage);

      ChargeOverVoltageCutOffVoltageSet = new VoltageRegister(Registers.ChargeOverVoltageCutOffVoltageSet, ReadMode.BatteryIdentification, Resource.ChargeOverVoltageCutOffVoltageSet);
      ChargeOverVoltageCutOffVoltageReset = new VoltageRegister(Registers.ChargeOverVoltageCutOffVoltageReset, ReadMode.BatteryIdentification, Resource.ChargeOverVoltageCutOffVoltageReset);

      ChargeOverloadCurrentCutOff = new AmpereRegister(Registers.ChargeOverloadCurrentCutOff, ReadMode.BatteryIdentification, Resource.ChargeOverloadCurrentCutOff);
      DischargeOverloadCurrentCutOffSet = new AmpereRegister(Registers.DischargeOverloadCurrentCutOffSet, ReadMode.BatteryIdentification, Resource.DischargeOverloadCurrentCutOffSet);

      OverTemperatureCutOffSet = new TemperatureRegister(Registers.OverTemperatureCutOffSet, ReadMode.BatteryIdentification, Resource.OverTemperatureCutOffSet);
      OverTemperatureCutOffReset = new TemperatureRegister(Registers.OverTemperatureCutOffReset, ReadMode.BatteryIdentification, Resource.OverTemperatureCutOffReset);

      // This register and Last10CutOffReasons are the only ones built with parameterless
      // constructors, so this constructor gives them no address, mode or label.
      LastCutOffReason = new LastCutOffReason();
      NumberOfChargeEvent = new UInt16Register(Registers.NumberOfChargeEvent, ReadMode.BatteryIdentification, Resource.NumberOfChargeEvent);

      Last10CutOffReasons = new Last10CutOffReasons();

      BatteryLowVoltageCutOffReset = new VoltageRegister(Registers.BatteryLowVoltageCutOffReset, ReadMode.BatteryIdentification, Resource.BatteryLowVoltageCutOffReset);
      DischargeOverloadCurrentCutOffReset = new AmpereRegister(Registers.DischargeOverloadCurrentCutOffReset, ReadMode.BatteryIdentification, Resource.DischargeOverloadCurrentCutOffReset);

      ReadInput = new UInt16Register(Registers.ReadInput, ReadMode.BatteryIdentification, Resource.ReadInput);
    }
    #endregion

    #region interface impl.
    /// <summary>
    /// Each get allocates a new array that holds only this instance.
    /// </summary>
    internal IRegisterSet[] GetRegisterSets
    {
      get { return new IRegisterSet[] { this }; }
    }
    #endregion
  }
}
