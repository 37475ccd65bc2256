using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;

namespace BelnoRo.BMS.EvvaVex.RegisterSets {
	/// <summary>
	/// Protocol and battery mode carry every read mode, so they are read on identification, event log,
	/// tracking and full reads alike.
	/// </summary>
	[System.Serializable]
	public class BmsConfigRegisterSet : IRegisterSet {
		internal BmsProtocolRegister Protocol;
		internal BatteryModeRegister BatteryMode;

		/// <summary>
		/// Takes any IParentDevice, unlike the other sets, so it can be built before a EvvaVex
		/// instance exists.
		/// </summary>
		public BmsConfigRegisterSet(IParentDevice dev) {
			Protocol = new BmsProtocolRegister(dev, ReadMode.ReadCompleteLog | ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All, Resource.BMSProtocol);
			BatteryMode = new BatteryModeRegister(dev, ReadMode.ReadCompleteLog | ReadMode.BatteryIdentification | ReadMode.Tracking | ReadMode.All, Resource.BatteryMode);
		}

		IRegisterSet[] IRegisterSet.GetRegisterSets {
			get { return new[] {this}; }
		}
	}
}
