using System.Runtime.InteropServices;

namespace BelnoRo.Devices.BA750.Communication
{
	/// <summary>
	/// The 64-byte channel report (report id 0x01), little endian, sent about 300 times a second.
	/// Sums are over the samples of the 10 kHz sample clock since the last report, their counts
	/// shared by both channels. The discharge sums belong to the channel named in
	/// DischargeChannel (0 = A, 1 = B, 0xFF = none); the reference is counts with 15 fractional bits.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ChannelReportPacket
	{
		internal byte   ReportId;
		internal byte   PacketCounter;
		internal byte   ResetCounter;
		internal byte   UsbRxFullCounter;
		internal byte   UsbTxFullCounter;
		internal byte   ArmTemperature;
		internal byte   BoardTemperature;
		internal byte   DischargeChannel;
		internal byte   VoltageCount;
		internal byte   CurrentCount;
		internal byte   DischargeRmsCount;
		internal byte   DischargeAvgCount;
		internal byte   VoltLossCount;
		internal byte   Reserved;
		internal ushort DacOutputCounts;
		internal uint   AverageVRef;
		internal ushort DischargerLowVoltage;
		internal ushort DischargerHighVoltage;
		internal ushort BoosterMilliVoltage;
		internal uint   DischargeRmsSquareSum;
		internal uint   DischargeAvgSum;
		internal uint   VoltLossSquareSum;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		internal ChannelSlice[] Channels;
	}

	/// <summary>
	/// One channel's part of the report (12 bytes from offset 38 for A, 50 for B).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ChannelSlice
	{
		internal uint   SquareVoltageSum;
		internal uint   ChargeCurrentSum;
		internal ushort LedDetect;
		internal ushort Bitmask;
	}
}
