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
    /// <summary>
    /// Fields marked PrintSettingsProperty are the ones the print settings can select.
    /// </summary>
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
    /// Without PrintSettingsProperty, so it is not offered in the print settings.
    /// </summary>
    public CapacityRegister FullChargeCapacity;

    [PrintSettingsProperty]
    public UInt16Register CycleCount;

    public CapacityRegister DesignCapacity;
    public VoltageRegister DesignVoltage;

    public DateRegister ManufactureDate;
    public UInt16Register SerialNumber;

    public StringRegister ManufacturerName;
    public StringRegister DeviceName;
    public StringRegister FirmwareVersion;

    public VoltageRegister BatteryFullVoltage;
    public VoltageRegister BatteryEmptyVoltage;
    public VoltageRegister BatteryCutOffVoltage;

    public VoltageRegister ChargeOverVoltageCutOffVoltageSet;
    public VoltageRegister ChargeOverVoltageCutOffVoltageReset;
    public AmpereRegister ChargeOverloadCurrentCutOff;
    public AmpereRegister DischargeOverloadCurrentCutOffSet;
    public TemperatureRegister OverTemperatureCutOffSet;
    public TemperatureRegister OverTemperatureCutOffReset;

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
    /// <summary>
    /// The ReadMode set on each register controls whether it is read only, written, or also
    /// printed.
    /// </summary>
    public BmsRegisterSet()
    {
      Temperature = new TemperatureRegister(Registers.Temperature, ReadMode.ReadPrint, Resource.Temperature);
      Voltage = new VoltageRegister(Registers.Voltage, ReadMode.ReadPrint, Resource.Voltage);
      Current = new AmpereRegister(Registers.Current, ReadMode.ReadPrint, Resource.Current);

      // Read but not printed, although the field is marked PrintSettingsProperty.
      RelativeStateOfCharge = new PercentageRegister(Registers.RelativeStateOfCharge, ReadMode.Read, Resource.RelativeStateOfCharge);
      RemainingCapacity = new CapacityRegister(Registers.RemainingCapacity, ReadMode.ReadPrint, Resource.RemainingCapacityAh);
      FullChargeCapacity = new CapacityRegister(Registers.FullChargeCapacity, ReadMode.Read, Resource.FullChargedCapacityAh);

      // Writable so the counter can be set on the chip.
      CycleCount = new UInt16Register(Registers.CycleCount, ReadMode.ReadWritePrint, Resource.CycleCount);

      DesignCapacity = new CapacityRegister(Registers.DesignCapacity, ReadMode.ReadWritePrint, Resource.DesignedCapacityAh);
      DesignVoltage = new VoltageRegister(Registers.DesignVoltage, ReadMode.ReadWritePrint, Resource.DesignedVoltage);

      // Identity fields are writable so they can be programmed on the device.
      ManufactureDate = new DateRegister(Registers.ManufactureDate, ReadMode.ReadWritePrint, Resource.ManufacturerDate);
      SerialNumber = new UInt16Register(Registers.SerialNumber, ReadMode.ReadWritePrint, Resource.SerialNum);

      // Read only, unlike DeviceName and FirmwareVersion.
      ManufacturerName = new StringRegister(Registers.ManufacturerName, ReadMode.Read, Resource.ManufacturerName);
      DeviceName = new StringRegister(Registers.DeviceName, ReadMode.ReadWritePrint, Resource.DeviceName);
      FirmwareVersion = new StringRegister(Registers.FirmwareVersion, ReadMode.ReadWritePrint, Resource.FiwmareVersion);

      BatteryFullVoltage = new VoltageRegister(Registers.BatteryFullVoltage, ReadMode.Read, Resource.BatteryFullVoltage);
      BatteryEmptyVoltage = new VoltageRegister(Registers.BatteryEmptyVoltage, ReadMode.Read, Resource.BatteryEmptyVoltage);
      BatteryCutOffVoltage = new VoltageRegister(Registers.BatteryCutOffVoltage, ReadMode.Read, Resource.BatteryCutOffVoltage);

      ChargeOverVoltageCutOffVoltageSet = new VoltageRegister(Registers.ChargeOverVoltageCutOffVoltageSet, ReadMode.Read, Resource.ChargeOverVoltageCutOffVoltageSet);
      ChargeOverVoltageCutOffVoltageReset = new VoltageRegister(Registers.ChargeOverVoltageCutOffVoltageReset, ReadMode.Read, Resource.ChargeOverVoltageCutOffVoltageReset);

      ChargeOverloadCurrentCutOff = new AmpereRegister(Registers.ChargeOverloadCurrentCutOff, ReadMode.Read, Resource.ChargeOverloadCurrentCutOff);
      DischargeOverloadCurrentCutOffSet = new AmpereRegister(Registers.DischargeOverloadCurrentCutOffSet, ReadMode.Read, Resource.DischargeOverloadCurrentCutOffSet);

      OverTemperatureCutOffSet = new TemperatureRegister(Registers.OverTemperatureCutOffSet, ReadMode.Read, Resource.OverTemperatureCutOffSet);
      OverTemperatureCutOffReset = new TemperatureRegister(Registers.OverTemperatureCutOffReset, ReadMode.Read, Resource.OverTemperatureCutOffReset);

      // These types set their own address and mode; no arguments are given here.
      LastCutOffReason = new LastCutOffReason();
      NumberOfChargeEvent = new UInt16Register(Registers.NumberOfChargeEvent, ReadMode.Read, Resource.NumberOfChargeEvent);

      Last10CutOffReasons = new Last10CutOffReasons();

      BatteryLowVoltageCutOffReset = new VoltageRegister(Registers.BatteryLowVoltageCutOffReset, ReadMode.Read, Resource.BatteryLowVoltageCutOffReset);
      DischargeOverloadCurrentCutOffReset = new AmpereRegister(Registers.DischargeOverloadCurrentCutOffReset, ReadMode.Read, Resource.DischargeOverloadCurrentCutOffReset);

      ReadInput = new UInt16Register(Registers.ReadInput, ReadMode.Read, Resource.ReadInput);
    }
    #endregion

    #region interface impl.
    /// <summary>
    /// This set is its own only entry.
    /// </summary>
    internal IRegisterSet[] GetRegisterSets
    {
      get { return new IRegisterSet[] { this }; }
    }
    #endregion
  }
}
