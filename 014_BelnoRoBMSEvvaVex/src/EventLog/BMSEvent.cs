/*
 * Holds one battery event log record as a packed struct and turns it into display text, report
 * columns and log items. The raw fields keep device units, and the computed properties scale them
 * to volts, amps, amp-hours and degrees Celsius. RecDate unpacks the byte-swapped date word.
 * Create rebuilds a record from a log item by parsing the hex ExtraDataString and repacking the
 * date, so both directions must keep the same field order and bit layout. ToString, ReportColumns
 * and ToLogItem all read MessageString, which joins the code's text with an optional postfix.
 */
using System.Linq;
using System.Runtime.InteropServices;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;

namespace BelnoRo.BMS.EvvaVex.EventLog {
	/// <summary>
	/// Sequential layout with Pack = 1 places the fields in declaration order with no padding, so
	/// reordering or retyping the fields below changes the byte layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	public struct BMSEvent {
		/// <summary>
		/// Nine headers, in the same order as the entries of ReportColumns and EmptyLog.
		/// </summary>
		public static string[] ColumnHeaders = new string[] {
			"ID",
			"Date",
			"Event",
			"[V]",
			"[A]",
			"[Ah]",
			"[FCC]",
			"[°C]",
			"Status"
		};

		public static string[] EmptyLog = new string[] {
			"-",
			"-",
			" -- Empty --",
			"",
			"",
			"",
			"",
			"",
			""
		};

		public ushort TotalRecords;

		public ushort CurrentRecord;
		public byte MessageType;

		//DateTime
		public ushort Date;
		public byte Hours;
		public byte Minutes;
		public byte Seconds;

		public ushort
			VoltagemV,
			CurrentmAh2,
			RemainingCapacitymAh2,
			FCCmAh2,
			BatteryStatus,
			BatteryTemperatureKelvin;

		public double Voltage {
			get { return VoltagemV / 1000.0; }
		}

		public double Current {
			// The raw word is reinterpreted as signed before scaling, so it can go negative:
			// 0xFFF6 becomes -10, times 2 gives -20, so -0.020 A.
			get { return ((short)CurrentmAh2) * 2 / 1000.0; }
		}

		public double RemainingCapacity {
			// The raw value counts units of 2 by the code's factor: 1500 gives 3000 / 1000 = 3.0.
			get { return RemainingCapacitymAh2 * 2 / 1000.0; }
		}

		public double FCC {
			get { return FCCmAh2 * 2 / 1000.0; }
		}

		public double BatteryTemperature {
			// The raw value is in tenths of a kelvin: 2981 gives 298.1 - 273.15 = 24.95 °C. A raw
			// zero yields 0 rather than -273.15.
			get { return (BatteryTemperatureKelvin == 0) ? 0 : BatteryTemperatureKelvin * 0.1 - 273.15; }
		}

		public string ExtraDataString {
			// Six fields of four uppercase hex digits joined by ';', the exact format that Create
			// splits and parses back.
			get { return string.Format("{0:X4};{1:X4};{2:X4};{3:X4};{4:X4};{5:X4}",
				VoltagemV, CurrentmAh2, RemainingCapacitymAh2, FCCmAh2, BatteryStatus, BatteryTemperatureKelvin);}
		}

		public System.DateTime RecDate {
			get {
				try {
					// The stored word is byte-swapped relative to the bit layout below, and Create
					// swaps it the same way when packing.
					ushort date = Core.Utils.Swap(Date);
					if(date == 0)
						return new System.DateTime(2000, 1, 1);
					
					// Bits 0-4 hold the day, bits 5-8 the month and bits 9-15 the year offset from
					// 2000.
					int day = date & 0x1F;
					int month = ((date >> 5) & 0x0F);
					int year = ((date >> 9) & 0x0007F) + 2000;
					// A zero day, a month outside 1-12 or an out-of-range time byte throws
					// ArgumentOutOfRangeException, which is caught below and turned into
					// DateTime.MinValue.
					return new System.DateTime(year, month, day, Hours, Minutes, Seconds);
				} catch(System.ArgumentOutOfRangeException) {
					return System.DateTime.MinValue;
				}
			}
		}

		public string MessageTypeString {
			get { return GetLogMessage(MessageType); }
		}

		internal string MessagePostfix { get; set; }

		internal int OfficialCurrentRecord { get; set; }
		internal int OfficialTotalRecords { get; set; }

		/// <summary>
		/// Appends the postfix in parentheses only when one was set, and otherwise returns the
		/// plain code text.
		/// </summary>
		internal string MessageString {
			get {
				if(MessagePostfix == null)
					return MessageTypeString;

				return MessageTypeString + " (" + MessagePostfix + ")";
			}
		}

		/// <summary>
		/// Known codes map to resource strings. Any other code is shown as two uppercase hex
		/// digits, so 0x3C gives "3C".
		/// </summary>
		public static string GetLogMessage(int logCode) {
			switch(logCode) {
				case 0x00:
					return Resource.code00;
				case 0x5A:
					return Resource.code5A;
				case 0xA5:
					return Resource.codeA5;
				case 0xAA:
					return Resource.codeAA;
				case 0xA7:
					return Resource.codeA7;
				case 0xB1:
					return Resource.codeB1;
				case 0xB2:
					return Resource.codeB2;
				case 0xB3:
					return Resource.codeB3;
				case 0xB4:
					return Resource.codeB4;
				case 0xFF:
					return Resource.codeFF;
				default:
					return string.Format("{0:X2}", logCode);
			}
		}

		/// <summary>
		/// Index takes the raw CurrentRecord, while ReportColumns uses OfficialCurrentRecord.
		/// </summary>
		public IBMSEventLogItem ToLogItem() {
			return new BMSEventLogItem() {
				DateTime = RecDate,
				Index = CurrentRecord,
				LogCode = MessageType,
				LogMessage = MessageString,
				ExtraData = ExtraDataString,
				ReportColumns = ReportColumns
			};
		}

		public static BMSEvent Create(IBMSEventLogItem item, int totalCount) {
			// Needs at least six ';'-separated hex fields. A non-hex field throws FormatException,
			// a value above FFFF throws OverflowException, and fewer than six fields throw
			// IndexOutOfRangeException when they are read below.
			var extraData = item.ExtraData.Split(';').Select(s => System.Convert.ToUInt16(s, 16)).ToArray();

			// Packs the year offset, month and day into the bit layout that RecDate reads. The
			// swap then matches the stored byte order.
			ushort date = (ushort)(((item.DateTime.Year - 2000) << 9) | (item.DateTime.Month << 5) | item.DateTime.Day);
			Core.Utils.Swap(ref date);

			var ev = new BMSEvent() {
				TotalRecords = (ushort)totalCount,

				CurrentRecord = (ushort)item.Index,
				MessageType = (byte)item.LogCode,

				//DateTime
				Date = date,
				Hours = (byte)item.DateTime.Hour,
				Minutes = (byte)item.DateTime.Minute,
				Seconds = (byte)item.DateTime.Second,

				//extra data
				VoltagemV = extraData[0],
				CurrentmAh2 = extraData[1],
				RemainingCapacitymAh2 = extraData[2],
				FCCmAh2 = extraData[3],
				BatteryStatus = extraData[4],
				BatteryTemperatureKelvin = extraData[5]
			};

			// These int copies keep the full index and count, while the ushort fields above
			// truncate anything above 65535.
			ev.OfficialCurrentRecord = item.Index;
			ev.OfficialTotalRecords = totalCount;

			return ev;
		}

		public override string ToString() {
			try {
				// Code 0xFF leaves out the measurement values, and every other code prints them.
				if(MessageType == 0xff) {
					return string.Format("{0}/{1}: {2:yyyy-MM-dd HH:mm:ss}: {3}",
						OfficialCurrentRecord, OfficialTotalRecords, RecDate, MessageString);
				}

				return string.Format("{0}/{1}: {2:yyyy-MM-dd HH:mm:ss}: {3} ({4:0.000} [V] | {5:0.000} [A] | {6:0.000} of {7:0.000} [Ah] | {8:0.0} [°C] | status: {9:x4})",
					OfficialCurrentRecord, OfficialTotalRecords, RecDate, MessageString,
					Voltage, Current, RemainingCapacity, FCC, BatteryTemperature, BatteryStatus);
			} catch(System.Exception ex) {
				// Formatting failures are logged and the raw fields are printed instead, so the
				// exception does not leave ToString.
				Logger.Log(Source.Global, ex);

				return string.Format("Msg {0} / {1}: {2} {3} {4} {5} {6} {7:X2}",
					CurrentRecord, TotalRecords, Date, Hours, Minutes, Seconds, "", MessageType);
			}
		}

		/// <summary>
		/// Uses OfficialCurrentRecord, which stays zero unless something sets it, as Create does.
		/// </summary>
		public string[] ReportColumns {
			get {
				return new string[] {
					OfficialCurrentRecord.ToString(),
					RecDate.ToString("yyyy-MM-dd HH:mm:ss"),
					MessageString,
					Voltage.ToString("0.000"),
					Current.ToString("0.000"),
					RemainingCapacity.ToString("0.000"),
					FCC.ToString("0.000"),
					BatteryTemperature.ToString("0.0"),
					BatteryStatus.ToString("X4")
				};
			}
		}
	}
}
