/*
 * Builds a bootloader report from an inverter reply. ParseInverterResponse reads fields by fixed
 * index, converts each from hex, and stores the device type, flash size, two firmware checksums
 * and four fuse and lock bytes. The check properties compare those stored values against the
 * expected constants. Fuses and RequiredFuseBits give both sets in the same order, so they can be
 * compared position by position.
 */
using System;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logging;

namespace BelnoRo.Devices.Inverters.Versions.V2.Responses
{
	// ReSharper disable once InconsistentNaming
	public class BootloaderVersionResponse : InverterResponse, IDischargerBootloader
	{
		/// <summary>
		/// Fixed field positions in the parsed message; indexes 0 to 7 are read, and more than
		/// eight values are logged below.
		/// </summary>
		private const int DEVICE_TYPE = 0;
		private const int FLASH_SIZE = 1;
		private const int CALCULATED_FIRMWARE_CHECKSUM = 2;
		private const int READ_FIRMWARE_CHECKSUM = 3;
		private const int FUSE_LOW = 4;
		private const int LOCK_BIT = 5;
		private const int FUSE_EXTENDED = 6;
		private const int FUSE_HIGH = 7;

		/// <summary>
		/// Expected values that ValidFuses and ValidLockBits compare against, and that
		/// RequiredFuseBits returns.
		/// </summary>
		internal const byte FusesLow = 0x7F;
		internal const byte FusesHigh = 0xCC;
		internal const byte FusesExtended = 0xFA;
		internal const byte LockBits = 0xEF;

		private byte _fuseLow;
		private byte _lockBit;
		private byte _fuseExtended;
		private byte _fuseHigh;

		private bool _valid;
		private bool _bootloaderCommand;


		/// <summary>
		/// Starts valid and only a parse exception clears it, so a short command reply also reports
		/// Valid.
		/// </summary>
		private BootloaderVersionResponse()
		{
			_valid = true;
		}

		public static BootloaderVersionResponse ParseInverterResponse(ILogger logger, string response, string message)
		{
			var result = new BootloaderVersionResponse();

			var values = GetValues(message);

			result.Message = response;

			// A reply of one character or less is not parsed; it is flagged so ToString prints the
			// raw text.
			if (response.Length > 1)
			{
				try
				{
					// Fields fill in order, so if one conversion throws, earlier fields keep their
					// values, later ones stay default, and _valid becomes false.
					result.DeviceType = (DeviceTypes) (byte) HexToInt(values[DEVICE_TYPE]);
					result.FlashSize = HexToUshort(values[FLASH_SIZE]);
					result.CalculatedChecksum = HexToUshort(values[CALCULATED_FIRMWARE_CHECKSUM]);
					result.ReadFirmwareChecksum = HexToUshort(values[READ_FIRMWARE_CHECKSUM]);
					result._fuseLow = HexToByte(values[FUSE_LOW]);
					result._lockBit = HexToByte(values[LOCK_BIT]);
					result._fuseExtended = HexToByte(values[FUSE_EXTENDED]);
					result._fuseHigh = HexToByte(values[FUSE_HIGH]);
				}
				catch (Exception ex)
				{
					result._valid = false;
					logger.LogError(Source.InverterCommunication, "Discharge parse exception: {0}", ex.Message);
				}

				if (values.Length > 8) logger.LogError(Source.InverterCommunication, "To Much Values for status response: {0} - {1}", message, GetBytes(message));
				if (!result._valid) logger.LogError(Source.InverterCommunication, "Parsing discharger status failed: {0} - {1}", message, GetBytes(message));
			}
			else
			{
				result._bootloaderCommand = true;
			}

			return result;
		}
		
		/// <summary>
		/// Renders the message as dash-separated hex pairs, e.g. "AB" gives "41-42", so unprintable
		/// characters show in logs.
		/// </summary>
		private static string GetBytes(string message)
		{
			var bytes = System.Text.Encoding.ASCII.GetBytes(message);
			return BitConverter.ToString(bytes);
		}

		public DeviceTypes DeviceType { get; private set; }
		public ushort FlashSize { get; private set; }
		public uint CalculatedChecksum { get; private set; }
		public ushort ReadFirmwareChecksum { get; private set; }

		public bool ValidApplication 
		{
			// The ushort is widened to uint, so the two checksums are equal only if the calculated
			// one fits in 16 bits.
			get { return CalculatedChecksum == ReadFirmwareChecksum; }
		}

		public bool ValidFuses
		{
			get
			{
				return 
					_fuseLow == FusesLow &&
					_fuseHigh == FusesHigh &&
					_fuseExtended == FusesExtended;
			}
		}

		public bool ValidLockBits
		{
			get
			{
				return _lockBit == LockBits;
			}
		}

		/// <summary>
		/// A new array on each call, ordered low, high, extended, lock to line up with Fuses.
		/// </summary>
		public static byte[] RequiredFuseBits
		{
			get { return new byte[] { FusesLow, FusesHigh, FusesExtended, LockBits }; }
		}

		public override bool Valid { get { return _valid; } }

		public override string ToString()
		{
			if (_bootloaderCommand)
				return Utils.Format("BL Response: {0}", Message);

			return Utils.Format("BL Response: DeviceType: {0}, FlashSize: {1} Bytes, FirmwareChecksum: 0x{2:X4}",
				DeviceType, FlashSize, CalculatedChecksum);
		}

		public string Message { get; private set; }

		public byte[] Fuses
		{
			get { return new[] { _fuseLow, _fuseHigh, _fuseExtended, _lockBit }; }
		}

		/// <summary>
		/// A shallow copy; the fields declared here are value types or strings.
		/// </summary>
		public IDischargerBootloader Clone()
		{
			return (IDischargerBootloader)MemberwiseClone();
		}
	}
}
