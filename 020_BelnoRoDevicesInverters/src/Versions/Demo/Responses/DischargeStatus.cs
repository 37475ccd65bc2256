/*
 * Builds a fixed healthy status reply for the demo inverter: no error flags, 230 V AC at 50 Hz, no
 * DC voltage, current or power, 20 degrees at 10 percent, and the fan off. The constructor and all
 * setters are private, so the object initializer in Create is the only place values are set.
 * Properties it does not name, such as OutputCurrent or the fan PWM values, stay at 0. Clone gives
 * a shallow copy and ToString renders one log line.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Inverters;


namespace BelnoRo.Devices.Inverters.Versions.Demo.Responses
{
  public class DischargeStatus : InverterResponse, IDischargerStatus
  {
    public const double TemperatureAmbient = 580.0;
    public const double TemperatureFanOn = 331.0;
    public const double TemperatureFanOff = 371.0;
    public const double TemperatureCritical = 160.0;

    public LoadInformation[] LoadInformation { get; } = new LoadInformation[0];

    private  DischargeStatus()
    {
      // Valid has only a getter, so the constructor is the only place it can be assigned; every
      // instance reports true.
      Valid = true;
    }

    public static DischargeStatus Create()
    {
      return new DischargeStatus
      {
        ACErrorCode = false,
        DCErrorCode = false,
        GeneralErrorCode = false,
        DCPowerClipping = false,
        ACVoltage = 230.0,
        DCVoltage = 0.0,
        ACFrequency = 50.0,
        DCPower = 0.0,
        DCCurrent = 0.0,
        McuTemperature = 20.0,
        Temperature = 20.0,
        TemperaturePercentage = 10,
        FanOn = false,
        ErrorCode = ErrorCode.ErrorNone,
        LastErrorStatus = InverterStatus.None,
        ResetCause = InverterResetCause.PowerOnReset,
        ResetCount = 0
      };
    }

    public bool DCErrorCode { get; private set; }
    public bool ACErrorCode { get; private set; }
    public bool GeneralErrorCode { get; private set; }

    /// <summary>
    /// Create sets all three flags to false, so a demo status always reports no error.
    /// </summary>
    public bool HasError => DCErrorCode || ACErrorCode || GeneralErrorCode;

    public bool DCPowerClipping { get; private set; }
    public double ACVoltage { get; private set; }
    public double ACFrequency { get; private set; }
    public double DCVoltage { get; private set; }
    public double DCCurrent { get; private set; }
    public double OutputCurrent { get; private set; }
    public double DCPower { get; private set; }
    public int DCPowerIntegrator { get; private set; }
    public double McuTemperature { get; private set; }
    public double Temperature { get; private set; }
    public int TemperaturePercentage { get; private set; }
    public double DacVoltage { get; }
    public ushort HouseFanPwmValue { get; }
    public ushort LoadFanPwmValue { get; }
    public bool FanOn { get; private set; }
    public ErrorCode ErrorCode { get; private set; }
    public InverterStatus LastErrorStatus { get; private set; }
    public InverterResetCause ResetCause { get; private set; }
    public int ResetCount { get; private set; }


    public override bool Valid { get; }


    public override string ToString()
    {
      // Placeholder indexes do not follow the argument order: {4} is ACVoltage, the fifth
      // argument. Widths pad the values, so 230.0 prints as 230.00 and 50 Hz prints as " 50".
      return Utils.Format (
        "Vac: {4,6:0.00} | Fac: {5,3:0} | Vdc: {6,6:0.00} | Idc: {7,6:0.00} | Wdc: {8,5:0.00} | Temp: {9,4:0} " +
        "| Errors (DC: {0,5}, AC: {1,5}, General: {2,5}, Clipping: {3,5}) " +
        "- Error ({10} - {11}) " +
        "- ResetCause: {12} ResetCount: {13}",
        DCErrorCode, ACErrorCode, GeneralErrorCode, DCPowerClipping, ACVoltage, ACFrequency, DCVoltage, DCCurrent,
        DCPower, Temperature, ErrorCode, LastErrorStatus, ResetCause, ResetCount);
    }

    public IDischargerStatus Clone()
    {
      // MemberwiseClone is shallow, so the copy shares the LoadInformation array with the
      // original; the other members are numbers, flags or enums and are copied.
      return (IDischargerStatus)MemberwiseClone();
    }
  }
}
