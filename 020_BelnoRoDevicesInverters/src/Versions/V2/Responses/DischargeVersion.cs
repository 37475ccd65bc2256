/*
 * Turns a discharger version reply into a DischargeVersion. Its hex fields hold a hardware byte, a
 * firmware byte, a serial number spread over four 16-bit words, a checksum and a type string. If
 * the hardware, firmware, checksum or type field fails, the result is an invalid instance with
 * zeroed numbers and a null type. A bad serial word is instead read as zero. The firmware byte is
 * split into decimal major and minor parts.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Text;

namespace BelnoRo.Devices.Inverters.Versions.V2.Responses
{
	public class DischargeVersion : InverterResponse, IDischargerVersion, ICloneable<IDischargerVersion>, IDischargerResponse
	{
		/// <summary>
		/// This constructor only builds the invalid placeholder. Passing true throws.
		/// </summary>
		private DischargeVersion(bool valid)
		{
			CheckSum = 0;
			SerialNumber = 0;
			RawFirmwareVersion = 0;
			InverterType = null;
			RawHardwareVersion = 0;
			if (valid)
				throw new ArgumentException("cannot be true", nameof(valid));
		}

		private DischargeVersion(byte hardwareVersion, byte firmwareVersion, ulong serialNumber, ushort checkSum, string inverterType)
		{
			this.RawHardwareVersion = hardwareVersion;
			this.RawFirmwareVersion = firmwareVersion;
			this.SerialNumber = serialNumber;
			this.CheckSum = checkSum;
			this.InverterType = inverterType;
			Valid = true;
		}

		/// <summary>
		/// The serial number occupies indices 2 through 5, just before the checksum at index 6.
		/// </summary>
		private const int HARDWARE_VERSION = 0;
		private const int FIRMWARE_VERSION = 1;
		private const int FIRMWARE_SERIAL = 2;
		private const int FIRMWARE_CHECKSUM = 6;
		private const int INVERTER_TYPE = 7;
		public static DischargeVersion ParseInverterResponse(string message)
		{
			DischargeVersion v;
			var values = GetValues(message);
			try
			{
				var hardwareVersion = Convert.ToByte(values[HARDWARE_VERSION], 16);
				var firmwareVersion = Convert.ToByte(values[FIRMWARE_VERSION], 16);
				var checksum = Convert.ToUInt16(values[FIRMWARE_CHECKSUM], 16);
				ulong serialNumber = 0;
				// The words are joined most significant first: index 2 is shifted by 48 bits and
				// index 5 by 0. So words 0001, 0002, 0003 and 0004 give 0x0001000200030004.
				for (int i = FIRMWARE_SERIAL; i < FIRMWARE_CHECKSUM; ++i)
				{
					UInt16 value = 0;
					try
					{
						value = Convert.ToUInt16(values[i], 16);
					}
					catch (Exception) { }
					serialNumber |= ((ulong)value) << (16 * (FIRMWARE_CHECKSUM - i - 1));
				}

				v = new DischargeVersion(hardwareVersion, firmwareVersion, serialNumber, checksum, values[INVERTER_TYPE]);
			}
			catch (Exception) { v = new DischargeVersion(false); }
			return v;
		}

		/// <summary>
		/// A raw hardware value of 5 becomes version 5.0.
		/// </summary>
		public Version HardwareVersion { get { return new Version(RawHardwareVersion, 0); } }
		public UInt16 RawHardwareVersion { get; }
		/// <summary>
		/// A raw value of 23 becomes version 2.3.
		/// </summary>
		public Version FirmwareVersion { get { return new Version(RawFirmwareVersion / 10, RawFirmwareVersion % 10); } }
		public String InverterType { get; }
		public UInt16 RawFirmwareVersion { get; }
		public UInt64 SerialNumber { get; }
		public UInt64 McuSerial { get; private set; }
		public UInt32 CheckSum { get; }

		public override bool Valid { get; }

		public IDischargerVersion Clone()
		{
			return (IDischargerVersion) this.MemberwiseClone();
		}

		public override string ToString()
		{
			// The hardware value is printed as two lowercase hex digits.
			return Utils.Format("Hardware: {0:x2} Firmware: v{1} Serial: {2}", RawHardwareVersion, FirmwareVersion, SerialNumber);
		}
	}
}
