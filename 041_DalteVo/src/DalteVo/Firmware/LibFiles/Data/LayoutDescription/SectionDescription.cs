using System;
using System.Linq;

namespace DalteVo.Firmware.LibFiles.Data.LayoutDescription
{
	/// <summary>
	/// A section of an image. Its bytes live in the region that holds it, so a patch shows in the
	/// region's data.
	/// </summary>
	public class SectionDescription
	{
		private readonly RegionDescription _region;

		private readonly int _offset;

		private readonly int _length;

		public SectionDescription(RegionDescription region, uint startAddress, uint length)
		{
			_region = region;
			_offset = (int)(startAddress - region.StartAddress);
			_length = (int)length;
		}

		/// <summary>
		/// A copy of the section's bytes.
		/// </summary>
		public byte[] Data => _region.Data.Skip(_offset).Take(_length).ToArray();

		/// <summary>
		/// The end of the section relative to the start of its region.
		/// </summary>
		public uint RelativeRomEndAddress => (uint)(_offset + _length);

		/// <summary>
		/// Checksums the section alone, without key, into its last four bytes.
		/// </summary>
		public void UpdateChecksum(IHash hash)
		{
			byte[] data = Data;
			RegionDescription.PatchChecksum(data, hash, null, (uint)data.Length);
			PatchData(data);
		}

		/// <summary>
		/// Writes data at the start of the section; the bytes after it stay.
		/// </summary>
		public void PatchData(byte[] data)
		{
			if (data.Length > _length)
				throw new ArgumentException($"{data.Length} bytes do not fit a section of {_length} bytes", nameof(data));
			Array.Copy(data, 0, _region.Data, _offset, data.Length);
		}

		public void Clear(byte value)
		{
			for (int i = _offset; i < _offset + _length; i++)
				_region.Data[i] = value;
		}
	}
}
