/*
 * Supplies the fixed version reply for the demo inverter, including the checksum and firmware
 * version that Inverter reads. Construction goes only through Create, and each raw 16-bit version
 * is split on read into a major part from the high byte and a minor part from the low byte.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters.Versions.Demo.Responses
{
  public class DischargeVersion : InverterResponse, IDischargerVersion
  {
    private DischargeVersion()
    {
    }

    public static DischargeVersion Create()
    {
      return new DischargeVersion {
                                    RawHardwareVersion = 0x0100,
                                    RawFirmwareVersion = 0x0100,
                                    SerialNumber = 0x1234567890ABCDEF,
                                    McuSerial = 0xFEDCBA0987654321,
                                    CheckSum = 0xFEEDF00D,
                                    InverterType = "BA-750"
                                  };
    }

    /// <summary>
    /// Example: 0x0100 gives major (0x0100 &amp; 0xFF00) &gt;&gt; 8 = 1 and minor 0x0100 &amp; 0xFF
    /// = 0, so version 1.0.
    /// </summary>
    public System.Version HardwareVersion => new System.Version ((RawHardwareVersion & 0xFF00) >> 8, RawHardwareVersion & 0xFF);
    public ushort RawHardwareVersion { get; private set; }
    public System.Version FirmwareVersion => new System.Version ((RawFirmwareVersion & 0xFF00) >> 8, RawFirmwareVersion & 0xFF);
    public string InverterType { get; private set; }
    public ushort RawFirmwareVersion { get; private set; }
    public ulong SerialNumber { get; private set; }
    public ulong McuSerial { get; private set; }
    public uint CheckSum { get; private set; }
    /// <summary>
    /// Getter-only, initialized to true since the fixed answer is always valid.
    /// </summary>
    public override bool Valid { get; } = true;

    public IDischargerVersion Clone()
    {
      // A shallow copy is enough here because every field is a number or an immutable string.
      return (IDischargerVersion)MemberwiseClone();
    }

    public override string ToString()
    {
      // x2 prints the raw hardware value in lowercase hex with at least two digits, so 0x0100
      // shows as 100, while the firmware shows as v1.0.
      return Utils.Format("Hardware: {0:x2} Firmware: v{1} Serial: {2}",
        RawHardwareVersion, FirmwareVersion, SerialNumber);
    }
  }
}
