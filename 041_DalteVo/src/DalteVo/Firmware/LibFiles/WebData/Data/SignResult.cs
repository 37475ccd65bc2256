/*
 * Serializable holder for a device signature plus its internal and external signatures. All three
 * default to empty arrays, and ToString prints them on separate lines.
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData.Data
{
	[Serializable]
	public class SignResult
	{
		public byte[] DeviceSignature { get; set; } = new byte[0];


		public byte[] InternalSignature { get; set; } = new byte[0];


		public byte[] ExternalSignature { get; set; } = new byte[0];


		public override string ToString()
		{
			return "SignResult: " + Utils.ToAsciiString(DeviceSignature, ":", "null") + "\r\n - intSign: " + Utils.ToAsciiString(InternalSignature, ":", "null") + "\r\n - extSign: " + Utils.ToAsciiString(ExternalSignature, ":", "null");
		}
	}
}
