/*
 * Builds a bootloader reply from values split out of the message. A one-character response marks a
 * plain bootloader acknowledgement with no fields, while a longer one is read by position as hex
 * into device type, flash size, two firmware checksums and four fuse or lock bytes. A parse
 * failure is logged and only marks the reply invalid; the Valid* properties then compare the
 * checksums, and the fuse and lock bytes against the required constants.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logging;

using System;
using System.Text;

namespace BelnoRo.Devices.Inverters.Versions.V1.Responses {
	public class BootloaderVersionResponse : InverterResponse, IDischargerBootloader {
		/// <summary>
		/// Position of each field in the value list; the lock bits sit before the extended and high
		/// fuses.
		/// </summary>
		private const int DEVICE_TYPE = 0;
		private const int FLASH_SIZE = 1;
		private const int CALCULATED_FIRMWARE_CHECKSUM = 2;
		private const int READ_FIRMWARE_CHECKSUM = 3;
		private const int FUSE_LOW = 4;
		private const int LOCK_BIT = 5;
		private const int FUSE_EXTENDED = 6;
		private const int FUSE_HIGH = 7;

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

		private BootloaderVersionResponse() {
			_valid = true;
		}

		public static BootloaderVersionResponse ParseInverterResponse(ILogger logger, string response, string message) {
			var bv = new BootloaderVersionResponse();
			var values = GetValues(message);
			bv.Message = response;
			// The length check is on the full response; a one-character response skips field
			// parsing and keeps the reply valid.
			if (response.Length > 1) {
				try {
					bv.DeviceType = (DeviceTypes)(byte)HexToInt(values[DEVICE_TYPE]);
					bv.FlashSize = HexToUshort(values[FLASH_SIZE]);
					bv.CalculatedChecksum = HexToUshort(values[CALCULATED_FIRMWARE_CHECKSUM]);
					bv.ReadFirmwareChecksum = HexToUshort(values[READ_FIRMWARE_CHECKSUM]);

					bv._fuseLow = HexToByte(values[FUSE_LOW]);
					bv._lockBit = HexToByte(values[LOCK_BIT]);
					bv._fuseExtended = HexToByte(values[FUSE_EXTENDED]);
					bv._fuseHigh = HexToByte(values[FUSE_HIGH]);
				} catch (Exception e) {
					bv._valid = false;
					logger.LogError(Source.InverterCommunication, "Discharge parse exception: {0}", e.Message);
				}
				// Extra values are logged but do not make the reply invalid.
				if (values.Length > 8) logger.LogError(Source.InverterCommunication, "To Much Values for status response: {0} - {1}", message, GetBytes(message));
				if (!bv._valid) logger.LogError(Source.InverterCommunication, "Parsing discharger status failed: {0} - {1}", message, GetBytes(message));
			} else {
				bv._bootloaderCommand = true;
			}
			return bv;
		}

		/// <summary>
		/// Hex dump of the message's ASCII bytes, so "AB" gives "41-42".
		/// </summary>
		private static string GetBytes(string message) {
			var b = Encoding.ASCII.GetBytes(message);
			return BitConverter.ToString(b);
		}

		public DeviceTypes DeviceType { get; private set; }
		public ushort FlashSize { get; private set; }
		public uint CalculatedChecksum { get; private set; }
		public ushort ReadFirmwareChecksum { get; private set; }
		public bool ValidApplication => CalculatedChecksum == ReadFirmwareChecksum;
		public bool ValidFuses => _fuseLow == FusesLow && _fuseHigh == FusesHigh && _fuseExtended == FusesExtended;
		public bool ValidLockBits => _lockBit == LockBits;

		public static byte[] RequiredFuseBits => new[] {FusesLow, FusesHigh, FusesExtended, LockBits};

		public override bool Valid => _valid;

		public override string ToString() {
			if (_bootloaderCommand) return Utils.Format("BL Response: {0}", Message);
			return Utils.Format("BL Response: DeviceType: {0}, FlashSize: {1} Bytes, FirmwareChecksum: 0x{2:X4}", DeviceType, FlashSize, CalculatedChecksum);
		}

		public string Message { get; private set; }

		/// <summary>
		/// Uses the same order as RequiredFuseBits, so the two arrays can be compared position by
		/// position.
		/// </summary>
		public byte[] Fuses => new[] {_fuseLow, _fuseHigh, _fuseExtended, _lockBit};

		/// <summary>
		/// Shallow copy; every field is a value or a string.
		/// </summary>
		public IDischargerBootloader Clone() {
			return (IDischargerBootloader)MemberwiseClone();
		}
	}
}
