using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription.Definitions;
using DalteVo.Firmware.LibFiles.Readers;
using DalteVo.Firmware.LibFiles.Readers.IHex;

namespace DalteVo.Firmware.LibFiles
{
	/// <summary>
	/// The regions and sections of an Intel HEX image, as its own layout description lists them.
	/// The description starts at an address aligned by addressMask (blockSize apart) and fits in
	/// blockSize bytes, little endian: the magic "LAYT", a ushort region count and a ushort section
	/// count, then per region { uint RegionTypes, uint start, uint end (exclusive) } and per section
	/// { uint SectionTypes, uint start, uint length }. A section outside every listed region is
	/// left out.
	/// </summary>
	public class ImageLayout
	{
		public const uint LayoutMagic = 0x5459414C;

		private const int HeaderLength = 8;

		private const int EntryLength = 12;

		private readonly byte[] _hexFile;

		private readonly Dictionary<RegionTypes, RegionDescription> _regions = new Dictionary<RegionTypes, RegionDescription>();

		private readonly Dictionary<SectionTypes, SectionDescription> _sections = new Dictionary<SectionTypes, SectionDescription>();

		public ImageLayout(string hexFilePath, uint addressMask, uint blockSize)
			: this(File.ReadAllBytes(hexFilePath), addressMask, blockSize)
		{
		}

		public ImageLayout(Stream hexFile, uint addressMask, uint blockSize)
			: this(ReadAll(hexFile), addressMask, blockSize)
		{
		}

		private ImageLayout(byte[] hexFile, uint addressMask, uint blockSize)
		{
			_hexFile = hexFile;
			byte[] layout = FindLayout(addressMask, blockSize);
			int regionCount = BitConverter.ToUInt16(layout, 4);
			int sectionCount = BitConverter.ToUInt16(layout, 6);
			if (HeaderLength + EntryLength * (regionCount + sectionCount) > layout.Length)
				throw new IOException("Invalid image layout description");
			for (int pos = HeaderLength; pos < HeaderLength + EntryLength * regionCount; pos += EntryLength)
			{
				uint start = BitConverter.ToUInt32(layout, pos + 4);
				_regions[(RegionTypes)BitConverter.ToUInt32(layout, pos)] = new RegionDescription(start, Read(start, BitConverter.ToUInt32(layout, pos + 8) - start));
			}
			for (int pos = HeaderLength + EntryLength * regionCount; pos < HeaderLength + EntryLength * (regionCount + sectionCount); pos += EntryLength)
			{
				uint start = BitConverter.ToUInt32(layout, pos + 4);
				uint length = BitConverter.ToUInt32(layout, pos + 8);
				RegionDescription region = _regions.Values.FirstOrDefault(r => start >= r.StartAddress && start + length <= r.StartAddress + r.Data.Length);
				if (region != null)
					_sections[(SectionTypes)BitConverter.ToUInt32(layout, pos)] = new SectionDescription(region, start, length);
			}
		}

		/// <summary>
		/// Read from the CryptoConfiguration section; null when the image has none.
		/// </summary>
		public CryptographyConfiguration CryptoConfiguration =>
			GetSection(SectionTypes.CryptoConfiguration, out SectionDescription section) ? CryptographyConfiguration.Parse(section.Data) : null;

		public bool GetSection(SectionTypes type, out SectionDescription section)
		{
			return _sections.TryGetValue(type, out section);
		}

		public bool GetRegion(RegionTypes type, out RegionDescription region)
		{
			return _regions.TryGetValue(type, out region);
		}

		private byte[] FindLayout(uint addressMask, uint blockSize)
		{
			foreach (Section part in new IHexReader(0).ReadIHex(HexReader(), 0))
			{
				byte[] data = Read(part.SectionStart, part.SectionSize);
				for (uint address = (part.SectionStart + ~addressMask) & addressMask; address + HeaderLength <= part.SectionEnd; address += blockSize)
				{
					byte[] layout = data.Skip((int)(address - part.SectionStart)).ToArray((int)blockSize);
					if (BitConverter.ToUInt32(layout, 0) == LayoutMagic)
						return layout;
				}
			}
			throw new IOException("The image holds no layout description");
		}

		private byte[] Read(uint start, uint length)
		{
			IHexReader reader = new IHexReader(length);
			reader.ReadIHex(HexReader(), start);
			return reader.Buffer;
		}

		private StreamReader HexReader()
		{
			return new StreamReader(new MemoryStream(_hexFile));
		}

		private static byte[] ReadAll(Stream stream)
		{
			using (MemoryStream copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				return copy.ToArray();
			}
		}
	}
}
