/*
 * Reads Intel HEX text line by line into a preallocated byte image, placing each data record at
 * its address minus a code address offset. Each line is parsed with the current extended linear
 * address, which extended linear address records update for the lines after them. A data record
 * grows the current Section when it starts exactly at that section's end, and otherwise starts a
 * new one. Bytes before the offset or past the end of the buffer are trimmed off and logged as
 * ignored regions. Reading stops at an EOF record or at the end of the stream, and only Valid
 * sections are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalteVo.Firmware.LibFiles.Readers.IHex
{
	public class IHexReader
	{
		private readonly byte[] _binData;

		private uint _extendedAddressOffset;

		public byte[] Buffer => _binData;

		public IHexReader(uint binDataSize, byte initialValue = byte.MaxValue)
		{
			// Every byte starts as initialValue (0xFF by default), so any address that no record
			// covers keeps that value.
			_binData = new byte[binDataSize];
			for (int i = 0; i < _binData.Length; i++)
			{
				_binData[i] = initialValue;
			}
		}

		public Section[] ReadIHex(string filePath, uint codeAddressOffset)
		{
			using StreamReader reader = new StreamReader(filePath);
			return ReadIHex(reader, codeAddressOffset);
		}

		public Section[] ReadIHex(StreamReader reader, uint codeAddressOffset)
		{
			List<Section> sections = new List<Section>();
			// The section starts empty at 0, so a first record at address 0 extends it; if nothing
			// extends it, the Valid filter drops it.
			Section section = new Section(0L, 0);
			sections.Add(section);
			// Resetting the offset keeps a second call from inheriting the last extended address
			// of the previous file.
			_extendedAddressOffset = 0u;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				IHexLine iHexLine = new IHexLine(line, _extendedAddressOffset);
				bool endOfFile = false;
				switch (iHexLine.Type)
				{
				// Any record type not listed below aborts the whole read.
				default:
					Console.WriteLine($"Unsupported Intel Hex code ({iHexLine.Type})");
					throw new FormatException();
				case HexRecordTypes.Data:
				{
					// Example with offset 0x08000000: a 16-byte record at 0x07FFFFF8 gives
					// relativeStart -8 and relativeEnd 8. Its first 8 bytes are ignored, and
					// TrimStart(8) leaves 8 bytes at 0x08000000.
					long relativeStart = iHexLine.Address - codeAddressOffset;
					long relativeEnd = relativeStart + iHexLine.Count;
					if (!section.AddLength(iHexLine.Address, iHexLine.Count))
					{
						section = new Section(iHexLine.Address, iHexLine.Count);
						sections.Add(section);
					}
					if (relativeEnd <= 0)
					{
						section.AddIgnoredRegion(iHexLine.Address, iHexLine.Count);
						break;
					}
					if (relativeStart < 0 && relativeEnd > 0)
					{
						int startTrim = (int)(0 - relativeStart);
						section.AddIgnoredRegion(iHexLine.Address, startTrim);
						if (!iHexLine.TrimStart(startTrim))
						{
							break;
						}
						if (iHexLine.Address != codeAddressOffset)
						{
							throw new Exception("still the wrong correction");
						}
					}
					if (relativeEnd > _binData.Length)
					{
						// endTrim is minus the number of bytes past the buffer end, capped at the
						// whole line. With a 0x100-byte buffer, a 16-byte record at relative 0xF8
						// gives endTrim -8, and TrimEnd keeps 8 bytes.
						int endTrim = Math.Max(_binData.Length - (int)relativeEnd, -iHexLine.Count);
						section.AddIgnoredRegion(iHexLine.Address, iHexLine.Count - (endTrim + iHexLine.Count));
						if (!iHexLine.TrimEnd(-endTrim))
						{
							break;
						}
					}
					// After the trims, the destination index and the length both fit inside
					// _binData.
					Array.Copy(iHexLine.Data, 0L, _binData, iHexLine.Address - codeAddressOffset, iHexLine.Data.Length);
					break;
				}
				case HexRecordTypes.EOF:
					endOfFile = true;
					break;
				case HexRecordTypes.ExtendedLinearAddress:
					// Later lines are parsed with this value added to their 16-bit address.
					_extendedAddressOffset = (uint)iHexLine.ExtendedAddress;
					break;
				case HexRecordTypes.StartSegAddress:
				case HexRecordTypes.StartLinAddress:
					break;
				}
				if (endOfFile)
				{
					break;
				}
			}
			return (from s in sections
				where s.Valid
				select s).ToArray();
		}
	}
}
