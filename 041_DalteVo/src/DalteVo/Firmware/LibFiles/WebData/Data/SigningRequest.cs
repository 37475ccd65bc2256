/*
 * Serializable request naming the internal and external signing methods, with the device signature
 * to sign.
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData.Data
{
	[Serializable]
	public class SigningRequest
	{
		public string InternalMethod { get; set; } = "";

		public string ExternalMethod { get; set; } = "";

		public byte[] DeviceSignature { get; set; } = new byte[0];
	}
}
