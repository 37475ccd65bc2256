using System;

namespace BelnoRo.Devices.BA1000.Communication
{
	/// <summary>
	/// One data report of the analyzer from its bulk IN pipe, little endian: the report type, the
	/// packet, reset and USB FIFO counters and the two temperatures (one byte each, one spare),
	/// the averaged reference (fixed point, 15 fractional bits) and the discharger's low and high
	/// supply counts as 32-bit words, then per channel one 32-bit word for each <see cref="Value"/>
	/// in its order.
	/// </summary>
	internal class ChannelReportPacket
	{
		internal const byte ReportType = 0x01;
		private const int HeaderLength = 20;
		private static readonly int ChannelLength = Enum.GetValues(typeof(Value)).Length * 4;
		internal static readonly int Length = HeaderLength + 2 * ChannelLength;

		internal enum Value
		{
			AverageChargeCurrentSum,
			CurrentCount,
			SquareVoltageSum,
			VoltageCount,
			DischargeRMSCurrentSum,
			DischargeAVGCurrentSum,
			DischargeRMSCurrentCount,
			DischargeAVGCurrentCount,
			VoltLossSquareSum,
			VoltLossCount,
			BoosterVoltage,
			BoosterMilliVoltage,
			ChannelBitmask,
			DacOutputCounts,
			LedDetect
		}

		private readonly byte[] _data;

		internal ChannelReportPacket(byte[] data)
		{
			if (data == null || data.Length < Length || data[0] != ReportType)
			{
				throw new ArgumentException("not a channel report", nameof(data));
			}
			_data = data;
		}

		internal byte PacketCounter => _data[1];
		internal byte ResetCounter => _data[2];
		internal byte UsbRxFullCounter => _data[3];
		internal byte UsbTxFullCounter => _data[4];
		internal byte ArmTemperature => _data[5];
		internal byte BoardTemperature => _data[6];
		internal uint AverageVRef => BitConverter.ToUInt32(_data, 8);
		internal uint DischargerLowVoltage => BitConverter.ToUInt32(_data, 12);
		internal uint DischargerHighVoltage => BitConverter.ToUInt32(_data, 16);

		internal uint this[int channel, Value value] => BitConverter.ToUInt32(_data, HeaderLength + channel * ChannelLength + (int)value * 4);
	}
}
