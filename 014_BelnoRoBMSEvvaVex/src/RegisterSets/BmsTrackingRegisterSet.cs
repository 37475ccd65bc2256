/*
 * Builds the small register set polled while tracking, binding current, status, temperature,
 * voltage, remaining capacity and charge level to one EvvaVex device. Five of these carry a
 * DynamicIdentifier and are turned into dynamic data by CreateDynamicData, using the device's data
 * description. Status has no identifier and is read only through its bit-test properties.
 */
using System.Collections.Generic;
using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;
using static BelnoRo.BMS.EvvaVex.BmsDynamicDataProvider;

namespace BelnoRo.BMS.EvvaVex.RegisterSets {
	/// <summary>
	/// Register set polled repeatedly while tracking; every register carries Tracking so it is
	/// refreshed each cycle, not only once.
	/// </summary>
	[System.Serializable]
	public class BmsTrackingRegisterSet : IRegisterSet {
		/// <summary>
		/// Kept only so that CreateDynamicData can reach the device's DataDescription.
		/// </summary>
		private readonly EvvaVex _bms;

		public AmpereRegister Current;
		public FlagRegister Status;
		public TemperatureRegister Temperature;
		public VoltageRegister Voltage;

		public CapacityRegister RemainingCapacity;
		public PercentageRegister AbsoluteStateOfCharge;

		public BmsTrackingRegisterSet(EvvaVex bms) {
			_bms = bms;

			Current = new AmpereRegister(bms, Registers.Current, ReadMode.Tracking | ReadMode.All, Resource.Current) {
				Identifier = DynamicIdentifier.Current
			};

			Status = new FlagRegister(bms, Registers.BmsStatus, ReadMode.Tracking | ReadMode.All, Resource.Status);

			Temperature = new TemperatureRegister(bms, Registers.Temperature, ReadMode.Tracking | ReadMode.All, Resource.Temperature) {
				Identifier = DynamicIdentifier.Temperature
			};

			Voltage = new VoltageRegister(bms, Registers.Voltage, ReadMode.Tracking | ReadMode.All, Resource.Voltage) {
				Identifier = DynamicIdentifier.Voltage
			};

			RemainingCapacity = new CapacityRegister(bms, Registers.RemainingCapacity, ReadMode.Tracking | ReadMode.All, Resource.RemainingCapacityAh, Resource.RemainingCapacityWh) {
				Identifier = DynamicIdentifier.Remaining
			};

			AbsoluteStateOfCharge = new PercentageRegister(bms, Registers.RelativeStateOfCharge, ReadMode.Tracking | ReadMode.All, Resource.AbsoluteStateOfCharge) {
				Identifier = DynamicIdentifier.StateOfCharge
			};
		}

		/// <summary>
		/// Tests bit 0x1000 of the last Status value read. IsEndOfCharge and IsEndOfDischarge test
		/// 0x0020 and 0x0010 the same way.
		/// </summary>
		public bool IsOvertemp {
			get { return (Status.Value & 0x1000) != 0; }
		}

		public bool IsEndOfCharge {
			get { return (Status.Value & 0x0020) != 0; }
		}

		public bool IsEndOfDischarge {
			get { return (Status.Value & 0x0010) != 0; }
		}

		IRegisterSet[] IRegisterSet.GetRegisterSets {
			get { return new IRegisterSet[] {this}; }
		}

		internal List<IDynamicData> CreateDynamicData() {
			// Passes five registers and leaves out Status. Each of the five was given a
			// DynamicIdentifier in the constructor.
			return DynamicData.CreateFromOriginValues(_bms.DataDescription, Voltage, Current, Temperature, RemainingCapacity, AbsoluteStateOfCharge);
		}
	}
}
