/*
 * Serializable secure-bootloader programming parameters: VID and PID, byte-array keys, private and
 * public key strings, and a hash engine name.
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters
{
	[Serializable]
	public class SecureBootloaderParameters : IProgrammingParameters
	{
		public ushort VID { get; set; }

		public ushort PID { get; set; }

		/// <summary>
		/// Every byte-array key starts as an empty array. XteaWriter.GenerateKey sets the derived
		/// keys back to empty so that LoadKeys derives them again.
		/// </summary>
		public byte[] MasterKey { get; set; } = new byte[0];


		public byte[] KeySplitMask { get; set; } = new byte[0];


		public byte[] InternalAuthKey { get; set; } = new byte[0];


		public byte[] ExternalAuthKey { get; set; } = new byte[0];


		public byte[] UnlockKey { get; set; } = new byte[0];


		public string PrivateKey { get; set; } = "";


		public string PublicKey { get; set; } = "";


		public byte[] HmacKey { get; set; } = new byte[0];


		public byte[] ApplicationChecksumKey { get; set; } = new byte[0];


		public byte[] BootloaderChecksumKey { get; set; } = new byte[0];


		public string HashEngine { get; set; } = "";

	}
}
