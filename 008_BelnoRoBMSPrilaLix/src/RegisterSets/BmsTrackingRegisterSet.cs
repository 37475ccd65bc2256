using System.Collections.Generic;
using BelnoRo.Core.Data.Dynamics;
using static BelnoRo.BMS.PrilaLix.PrilaLix;

namespace BelnoRo.BMS.PrilaLix.RegisterSets {
	/// <summary>
	/// The tracking values of one PrilaLix frame, handed on as the plugin's dynamic data.
	/// </summary>
	internal class BmsTrackingRegisterSet {
		private readonly PrilaLix _bms;
		private readonly PrilaLixRegisterSet _regset;

		public BmsTrackingRegisterSet(PrilaLix bms, PrilaLixRegisterSet regset) {
			_bms = bms;
			_regset = regset;
		}

		/// <summary>
		/// One point per description of the plugin, in the order of its DataDescription.
		/// </summary>
		internal List<IDynamicData> CreateDynamicData() {
			return DynamicData.CreateFromOriginValues(_bms.DataDescription,
				new Value(DynamicIdentifier.Voltage, _regset.PackVoltage),
				new Value(DynamicIdentifier.Current, _regset.PackCurrent),
				new Value(DynamicIdentifier.Temperature, _regset.PackTemperature),
				new Value(DynamicIdentifier.Remaining, _regset.RemainingCapacity));
		}

		private class Value : IDynamicDataSource {
			public Value(DynamicIdentifier identifier, double value) {
				DynamicDataID = (int)identifier;
				DynamicDataValue = value;
			}

			public int DynamicDataID { get; }
			public double DynamicDataValue { get; }
		}
	}
}
