using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace DalteVo.Firmware.LibFiles.Data
{
	/// <summary>
	/// The hardware information block of the bootloader (its HardwareInformation section, the
	/// device's hardware info register and the inverter's 'H' reply): packed, 20 bytes, little
	/// endian. Checksum is last, so the bootloader checksum patched at the end of the section lands
	/// in it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct HardwareInformation
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] Hardware;
		public byte MechanicalPatchID;
		public ushort VendorID;
		public ushort ProductID;
		public byte BootloaderMajor;
		public byte BootloaderMinor;
		/// <summary>
		/// Years since 2000.
		/// </summary>
		public byte ProductionYear;
		public byte ProductionWeek;
		public ushort SerialNumber;
		/// <summary>
		/// The transfer block size in 32-byte steps, less one.
		/// </summary>
		public ushort BlockSizeBuffer;
		public uint Checksum;

		public HardwareRevision HardwareRevision => Hardware == null ? null : new HardwareRevision(Hardware);

		public Version BootloaderVersion => new Version(BootloaderMajor, BootloaderMinor);

		/// <summary>
		/// The Monday of the production week.
		/// </summary>
		public DateTime ProductionDate => ISOWeek(2000 + ProductionYear, Math.Max(1, (int)ProductionWeek));

		public string ProductionDateString => $"{ProductionYear:D2}{ProductionWeek:D2}";

		public static HardwareInformation Parse(byte[] data)
		{
			if (data == null || data.Length < Marshal.SizeOf(typeof(HardwareInformation)))
				throw new ArgumentException("Hardware information data too short", nameof(data));
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				return (HardwareInformation)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(HardwareInformation));
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Stamps a produced device: its revision, the ISO year and week of production and its
		/// serial number.
		/// </summary>
		public void Update(HardwareRevision revision, DateTime productionDate, int serialNumber)
		{
			Hardware = (byte[])revision.Raw.Clone();
			int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(productionDate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
			int year = productionDate.Year;
			if (week >= 52 && productionDate.Month == 1)
				year--;
			else if (week == 1 && productionDate.Month == 12)
				year++;
			ProductionYear = (byte)(year - 2000);
			ProductionWeek = (byte)week;
			SerialNumber = (ushort)serialNumber;
		}

		public byte[] GetBytes()
		{
			byte[] data = new byte[Marshal.SizeOf(typeof(HardwareInformation))];
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				Marshal.StructureToPtr(this, handle.AddrOfPinnedObject(), false);
			}
			finally
			{
				handle.Free();
			}
			return data;
		}

		private static DateTime ISOWeek(int year, int week)
		{
			DateTime jan4 = new DateTime(year, 1, 4);
			return jan4.AddDays(-(((int)jan4.DayOfWeek + 6) % 7) + (week - 1) * 7);
		}
	}
}
