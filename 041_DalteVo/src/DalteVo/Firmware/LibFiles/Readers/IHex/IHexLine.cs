/*
 * IHex file format:
 *
 * - Offset Name              Length (bytes) Description
 * - 0              Start code 1              Always ':' (0x3A)
 * - 1              Data Byte Count    1              Represents the number of data bytes in the record.
 * - 2              Address            2              The 16-bit starting address of the data.
 * - 4              Record Type        1              00 - data, 01 - eof, 02 - extended address, 04 - extended linear address
 * - 5              Data Bytes         0..255        The data bytes.In an ELA type N denotes address bits 31..16 of an absolute 32-bit address where the address bit 15..0 are taken from the 16-bit offset of each data element in a subsequent
 *                                                  data type record.The combination of ELA & data type records provides an effective absolute address range that spans the entire 32-bit address space of the processor.
 * -     Checksum           1              ( 2's complement of the sum of the data bytes including number of bytes, address and record type )
 *
 * Extended linear records: https://en.wikipedia.org/wiki/Intel_HEX
 *
 */

using System;
using System.Globalization;
using System.Linq;

namespace DalteVo.Firmware.LibFiles.Readers.IHex
{
	public class IHexLine
	{
		private const int IHexHeaderLength = 4;

		private const int IHexChecksumLength = 1;

		internal int Count { get; private set; }

		internal long Address { get; private set; }

		internal HexRecordTypes Type { get; }

		internal byte[] Data { get; private set; }

		internal byte Checksum { get; }

		internal long ExtendedAddress { get; }

		public IHexLine(string line)
			: this(line, 0L)
		{
		}

		/// <summary>
		/// extendedAddress is added to the 16-bit field, so Address is absolute.
		/// </summary>
		public IHexLine(string line, long extendedAddress)
		{
			if (line[0] != ':')
			{
				throw new FormatException("Invalid IHex line start");
			}
			// Hex pairs are read after the colon. A line of odd length fails in Substring.
			byte[] bytes = ToByteArray(line);
			Count = bytes[0];
			long address = bytes[1] << 8;
			address |= bytes[2];
			Address = address + extendedAddress;
			Type = (HexRecordTypes)bytes[3];
			// Everything between the 4 header bytes and the final checksum byte counts as data.
			int dataLength = bytes.Length - (IHexHeaderLength + IHexChecksumLength);
			this.Data = bytes.Skip(IHexHeaderLength).Take(dataLength).ToArray();
			if (dataLength != Count)
			{
				throw new FormatException($"Invalid data count for line length (count: {Count} - data bytes: {dataLength})");
			}
			Checksum = bytes.Last();
			// The sum covers every byte except the checksum.
			if (!ValidateChecksum(bytes, bytes.Length - 1))
			{
				throw new FormatException("Invalid line checksum: " + line);
			}
			if (Type == HexRecordTypes.ExtendedLinearAddress)
			{
				// Data bytes 0 and 1 give the upper 16 address bits. For example, 08 00 gives
				// 0x08000000.
				ExtendedAddress = ((this.Data[0] << 8) | this.Data[1]) << 16;
			}
		}

		private byte[] ToByteArray(string line)
		{
			int count = line.Length - 1;
			return (from i in Enumerable.Range(0, count)
				where i % 2 == 0
				select i).Select((int i) => byte.Parse(line.Substring(i + 1, 2), NumberStyles.HexNumber)).ToArray();
		}

		private bool ValidateChecksum(byte[] bytes, int length)
		{
			byte checksum = Checksum;
			byte total = bytes.Take(length).Aggregate((byte)0, (byte acc, byte value) => (byte)(acc + value));
			// The line is valid when the byte sum plus the checksum is 0 modulo 256.
			return (checksum + total) % 256 == 0;
		}

		/// <summary>
		/// Returns false when the trim is negative or when no bytes remain. Both callers skip the
		/// copy in that case.
		/// </summary>
		internal bool TrimStart(int trimLength)
		{
			if (trimLength < 0)
			{
				return false;
			}
			Address += trimLength;
			Count -= trimLength;
			this.Data = this.Data.Skip(trimLength).ToArray();
			// A trim as long as the data leaves Count at 0, so this returns false.
			return Count > 0;
		}

		internal bool TrimEnd(int trimLength)
		{
			if (trimLength < 0)
			{
				return false;
			}
			Count -= trimLength;
			this.Data = this.Data.Take(Count).ToArray();
			return Count > 0;
		}
	}
}
