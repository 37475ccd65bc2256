using System;
using System.Linq;

namespace DalteVo.Firmware.LibFiles.Data
{
	/// <summary>
	/// A three-byte hardware revision (major, minor, patch), written as "1.2.3". Two revisions are
	/// equal when their bytes are; the settable Raw keeps it XML-serialisable inside ProductionInfo.
	/// </summary>
	[Serializable]
	public class HardwareRevision : IEquatable<HardwareRevision>, IComparable<HardwareRevision>
	{
		public HardwareRevision()
			: this(new byte[3])
		{
		}

		public HardwareRevision(byte[] raw)
		{
			if (raw == null || raw.Length != 3)
				throw new ArgumentException("A hardware revision has three bytes", nameof(raw));
			Raw = raw.ToArray();
		}

		public byte[] Raw { get; set; }

		public static HardwareRevision Parse(string text)
		{
			string[] parts = text.Split('.');
			if (parts.Length != 3)
				throw new FormatException("Hardware revision must read major.minor.patch: " + text);
			return new HardwareRevision(parts.Select(byte.Parse).ToArray());
		}

		/// <summary>
		/// True when this revision lies within the file's FromHardware to ToHardware range, both
		/// included.
		/// </summary>
		public bool Compatible(IFileInformation info)
		{
			return CompareTo(info.FromHardware) >= 0 && CompareTo(info.ToHardware) <= 0;
		}

		public int CompareTo(HardwareRevision other)
		{
			for (int i = 0; i < Raw.Length; i++)
				if (Raw[i] != other.Raw[i])
					return Raw[i] - other.Raw[i];
			return 0;
		}

		public bool Equals(HardwareRevision other)
		{
			return other != null && Raw.SequenceEqual(other.Raw);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as HardwareRevision);
		}

		public override int GetHashCode()
		{
			return Raw[0] << 16 | Raw[1] << 8 | Raw[2];
		}

		public override string ToString()
		{
			return string.Join(".", Raw);
		}
	}
}
