/*
 * Tracks address spans as half-open start–end pairs. A Region grows only when a new span begins
 * exactly at its end. A Section holds one contiguous data span plus a list of ignored regions, and
 * each new ignored span is merged into the most recent region when it touches it.
 */
using System.Linq;
using System.Collections.Generic;
namespace DalteVo.Firmware.LibFiles.Readers
{
	public class Region
	{

		public Region(uint start, uint end)
		{
			RegionStart = start;
			RegionEnd = end;
		}

		public uint RegionStart { get; }

		public uint RegionEnd { get; private set; }

		public uint RegionSize => RegionEnd - RegionStart;

		public bool TryAppend(uint start, uint end)
		{
			// Only an exactly touching span is appended; a gap or an overlap is rejected.
			if (start != RegionEnd)
			{
				return false;
			}
			RegionEnd = end;
			return true;
		}

		public override string ToString()
		{
			return $"0x{RegionStart:X8} - 0x{RegionEnd:X8}";
		}
	}

	public class Section
	{
		private Region _currentRegion;

		private readonly List<Region> _ignoredRegions = new List<Region>();

		public uint SectionStart { get; }

		public uint SectionEnd { get; set; }

		public uint SectionSize => SectionEnd - SectionStart;

		public Section(long address, int length)
		{
			SectionStart = (uint)address;
			SectionEnd = (uint)(address + length);
		}

		/// <summary>
		/// Grows the section by length when start is exactly SectionEnd.
		/// </summary>
		public bool AddLength(long start, int length)
		{
			// For example, a section 0x100–0x110 accepts start 0x110 and becomes 0x100–0x120; a
			// start of 0x118 returns false.
			if (SectionEnd != start)
			{
				return false;
			}
			SectionEnd = (uint)(start + length);
			return true;
		}

		public void AddIgnoredRegion(long start, long count)
		{
			// Turns a start and a count into an end address, with both cast to uint.
			AddIgnoredRegion((uint)start, (uint)(start + count));
		}

		public void AddIgnoredRegion(uint start, uint end)
		{
			// Only the latest region is tried. A span that touches an older region therefore
			// becomes a new entry.
			if (_currentRegion != null && _currentRegion.TryAppend(start, end))
			{
				return;
			}
			_currentRegion = new Region(start, end);
			_ignoredRegions.Add(_currentRegion);
		}

		public Region[] IgnoredRegions => _ignoredRegions.ToArray();

		public bool HasIgnoredRegions => _ignoredRegions.Count > 0;

		/// <summary>
		/// A section is invalid only when both its start and its end are zero.
		/// </summary>
		public bool Valid => SectionStart > 0 || SectionEnd > 0 || SectionSize != 0;

		public override string ToString()
		{
			return $"Section: 0x{SectionStart:X8} - 0x{SectionEnd:X8}\r\n" + "        ignored: " + string.Join("\r\n        ignored: ", _ignoredRegions.Select(r => r.ToString()));
		}
	}
}
