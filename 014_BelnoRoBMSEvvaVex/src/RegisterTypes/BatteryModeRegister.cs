using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// The SBS battery mode word; its bits are the BatteryModeMask.
	/// </summary>
	[Serializable]
	public class BatteryModeRegister : FlagRegister
	{
		public BatteryModeRegister(IParentDevice dev, ReadMode mode, string name) : base(dev, Registers.BatteryMode, mode, name) { }

		/// <summary>
		/// True when capacities are given in charge (mAh), as BMSIdentificationData takes it; the
		/// CapacityMode bit set means energy (10 mWh).
		/// </summary>
		public bool CapacityMode => (Value & (ushort)BatteryModeMask.CapacityMode) == 0;
	}
}
