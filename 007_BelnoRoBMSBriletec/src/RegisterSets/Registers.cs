/*
 * Lists register addresses as enum values that each fit in one byte. The common registers sit
 * between 0x08 and 0x22, and the operational and control registers between 0xA1 and 0xAF.
 * GetAddress turns a member into the byte sent for it.
 */
namespace BelnoRo.BMS.Briletec.RegisterSets
{
  /// <summary>
  /// Holds the addresses of the registers.
  /// </summary>
  public enum Registers
  {
    #region common

    Temperature = 0x08,
    Voltage = 0x09,
    Current = 0x0A,

    RelativeStateOfCharge = 0x0D,
    RemainingCapacity = 0x0F,
    FullChargeCapacity = 0x10,

    BmsStatus = 0x16,

    CycleCount = 0x17,

    DesignCapacity = 0x18,
    DesignVoltage = 0x19,

    ManufactureDate = 0x1B,
    SerialNumber = 0x1C,

    ManufacturerName = 0x20,
    DeviceName = 0x21,
    FirmwareVersion = 0x22,
    #endregion

    #region operational and control

    BatteryFullVoltage = 0xA1,
    BatteryEmptyVoltage = 0xA2,
    BatteryCutOffVoltage = 0xA3,

    ChargeOverVoltageCutOffVoltageSet = 0xA4,
    ChargeOverVoltageCutOffVoltageReset = 0xA5,
    ChargeOverloadCurrentCutOff = 0xA6,
    DischargeOverloadCurrentCutOffSet = 0xA7,
    OverTemperatureCutOffSet = 0xA8,
    OverTemperatureCutOffReset = 0xA9,

    LastCutOffReason = 0xAA,
    NumberOfChargeEvent = 0xAB,

    Last10CutOffReasons = 0xAC,
    BatteryLowVoltageCutOffReset = 0xAD,
    DischargeOverloadCurrentCutOffReset = 0xAE,

    ReadInput = 0xAF,
    #endregion
  }

  // ReSharper disable once InconsistentNaming
  public static class RegistersExtensions
  {
    /// <summary>
    /// The cast keeps only the low byte, and every value listed here fits in it unchanged; for
    /// example ReadInput (0xAF) gives 175.
    /// </summary>
    public static byte GetAddress(this Registers self)
    {
      return (byte)self;
    }
  }
}
