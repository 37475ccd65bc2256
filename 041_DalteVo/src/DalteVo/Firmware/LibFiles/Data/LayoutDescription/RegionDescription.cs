using System;

namespace DalteVo.Firmware.LibFiles.Data.LayoutDescription
{
	/// <summary>
	/// One memory region of an image with its bytes; unwritten bytes read 0xFF. Sections inside it
	/// patch these bytes in place.
	/// </summary>
	public class RegionDescription
	{
		/// <summary>
		/// Every checksum takes the last four bytes of the span it covers: they are zeroed and the
		/// hash bytes are written at their start, so the slot reads as a little-endian uint.
		/// </summary>
		internal const int ChecksumSlotLength = 4;

		public RegionDescription(uint startAddress, byte[] data)
		{
			StartAddress = startAddress;
			Data = data;
		}

		public uint StartAddress { get; }

		public byte[] Data { get; }

		/// <summary>
		/// Checksums Data from its start up to end (relative), seeded with key, and stores the
		/// result in the slot before end.
		/// </summary>
		public void UpdateChecksum(IHash hash, byte[] key, uint end)
		{
			PatchChecksum(Data, hash, key, end);
		}

		internal static void PatchChecksum(byte[] data, IHash hash, byte[] key, uint end)
		{
			uint slot = end - ChecksumSlotLength;
			Array.Clear(data, (int)slot, ChecksumSlotLength);
			hash.Init();
			byte[] sum = hash.CalculateHash(data, slot, key, end);
			Array.Copy(sum, 0, data, slot, sum.Length);
		}
	}
}
