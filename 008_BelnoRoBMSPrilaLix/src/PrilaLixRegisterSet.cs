/*
 * Holds one decoded reading of the battery's raw registers and exposes scaled values derived from
 * them. ParseRegisterSet checks a raw frame's length and its fixed bytes, then fills the register
 * properties from fixed offsets. It rejects any scaled value that exceeds the limits reported by
 * the given bms object. AddResultDataToDictionary then writes the scaled values as formatted text
 * into a result dictionary, following the read mode and the print settings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI;
using BelnoRo.Core.Plugins;
using BelnoRo.BMS.PrilaLix.BmsRegisters;
using BelnoRo.BMS.PrilaLix.RegisterSets;

namespace BelnoRo.BMS.PrilaLix
{
	[Serializable]
	public class PrilaLixRegisterSet
	{
		public ushort VOLTAGE { get; set; }
		public ushort NAC { get; set; }
		public short AI { get; set; }
		public ushort CYCT { get; set; }
		public short TEMP { get; set; }
		public byte RSOC { get; set; }
		
		/// <summary>
		/// Scaled down by 1000; for example, VOLTAGE 12600 gives 12.6.
		/// </summary>
		public double PackVoltage { get { return VOLTAGE / 1000d; } }
		
		/// <summary>
		/// The sign is dropped, so AI -1500 and AI 1500 both give 1.5, and the maximum-current
		/// check applies in either direction.
		/// </summary>
		public double PackCurrent { get { return Math.Abs(AI / 1000d); } }
		
		/// <summary>
		/// Example: TEMP 2980 gives 298.0 - 273 = 25.0.
		/// </summary>
		public double PackTemperature { get { return TEMP / 10d - 273; } }
		
		public double RemainingCapacity { get { return NAC / 1000d; } }
		
		public static PrilaLixRegisterSet ParseRegisterSet(PrilaLix bms, byte[] raw)
		{
			// At least 29 bytes are needed because the checks below read offsets up to 28.
			if (raw.Length < 29)
				throw new ArgumentOutOfRangeException("raw", "Invalid data length");
			
			// Besides the four fixed leading bytes, bytes 27 and 28 must repeat bytes 9 and 10,
			// the pair that is decoded as VOLTAGE.
			if (raw[0] != 0xAA || raw[1] != 0x55 || raw[2] != 0x27 || raw[3] != 0x0B ||
			   raw[27] != raw[9] || raw[28] != raw[10])
				throw new ArgumentOutOfRangeException("raw", "Invalid validation check");
			
			var ret = new PrilaLixRegisterSet {
				TEMP = Utils.MakeS16(raw[7], raw[8]),
				VOLTAGE = Utils.MakeU16(raw[9], raw[10]),
				AI = Utils.MakeS16(raw[11], raw[12]),
				RSOC = raw[13],
				NAC = Utils.MakeU16(raw[14], raw[15]),
				CYCT = Utils.MakeU16(raw[16], raw[17])
			};
			
			if (double.IsInfinity(ret.PackVoltage)) throw new ArgumentOutOfRangeException("voltage", "Voltage is infinite");
			if (double.IsNaN(ret.PackVoltage)) throw new ArgumentOutOfRangeException("voltage", "Voltage is NaN");
			// Only upper limits are enforced. A failing check throws rather than returning a
			// partly valid set.
			if (ret.PackVoltage > bms.MaximumVoltage) throw new ArgumentOutOfRangeException("voltage", "Voltage is to high");
			
			if (double.IsInfinity(ret.PackCurrent)) throw new ArgumentOutOfRangeException("current", "Current is infinite");
			if (double.IsNaN(ret.PackCurrent)) throw new ArgumentOutOfRangeException("current", "Current is NaN");
			if (ret.PackCurrent > bms.MaximumCurrent) throw new ArgumentOutOfRangeException("current", "Current is to high");
			
			if (double.IsInfinity(ret.PackTemperature)) throw new ArgumentOutOfRangeException("temperature", "Temperature is infinite");
			if (double.IsNaN(ret.PackTemperature)) throw new ArgumentOutOfRangeException("temperature", "Temperature is NaN");
			if (ret.PackTemperature > bms.MaximumTemperature) throw new ArgumentOutOfRangeException("temperature", "Temperature is to high");
			
			if (double.IsInfinity(ret.RemainingCapacity)) throw new ArgumentOutOfRangeException("capacity", "Capacity is infinite");
			if (double.IsNaN(ret.RemainingCapacity)) throw new ArgumentOutOfRangeException("capacity", "Capacity is NaN");
			if (ret.RemainingCapacity > bms.MaximumCapacity) throw new ArgumentOutOfRangeException("capacity", "Capacity is to high");
			
			return ret;
		}		

		public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> result, PrilaLix_Settings settings, ReadMode displayMode)
		{
			// In All mode every value is written. In battery-identification mode nothing is
			// written unless All is also set. Otherwise each value follows its own print setting.
			// Assigning by key overwrites any earlier entry with the same name.
			var isId = displayMode.BatteryIdentification();
			var isAll = displayMode.All();
			
			if (!isId && settings.PrintVoltage || isAll)
				result[Resource.VOLT] = new ValidatableValue(Utils.Format("{0:0.00}", this.PackVoltage));
			if (!isId && settings.PrintNAC || isAll)
				result[Resource.NAC] = new ValidatableValue(Utils.Format("{0:0.00}", this.RemainingCapacity));
			if (!isId && settings.PrintRSOC || isAll)
				result[Resource.RSOC] = new ValidatableValue(Utils.Format("{0:0.00}", (double)this.RSOC));
			if (!isId && settings.PrintAI || isAll)
				result[Resource.AI] = new ValidatableValue(Utils.Format("{0:0.00}", this.PackCurrent));
			// The cycle count is written as a whole number, without decimals.
			if (!isId && settings.PrintCYCT || isAll)
				result[Resource.CYCT] = new ValidatableValue(Utils.Format("{0}", this.CYCT));
			if (!isId && settings.PrintTEMP || isAll)
				result[Resource.TEMP] = new ValidatableValue(Utils.Format("{0:0.00}", this.PackTemperature));
		}
	}
}
