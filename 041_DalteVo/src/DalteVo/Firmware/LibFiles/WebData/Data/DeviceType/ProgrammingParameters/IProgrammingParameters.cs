/*
 * Programming settings: VID and PID, byte-array keys, a private and public key held as strings,
 * and a hash engine name. The converters read the checksum keys and pass the whole set to output
 * writers.
 */
namespace DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters
{
	public interface IProgrammingParameters
	{
		#region Properties

		ushort VID { get; set; }

		ushort PID { get; set; }

		byte[] MasterKey { get; set; }

		byte[] KeySplitMask { get; set; }

		byte[] InternalAuthKey { get; set; }
		byte[] ExternalAuthKey { get; set; }

		byte[] UnlockKey { get; set; }

		string PrivateKey { get; set; }
		string PublicKey { get; set; }
		byte[] HmacKey { get; set; }

		byte[] ApplicationChecksumKey { get; set; }

		byte[] BootloaderChecksumKey { get; set; }

		string HashEngine { get; set; }

		#endregion

	}
}
