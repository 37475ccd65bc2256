/*
 * Holds the latest discharger measurements in fifteen Atomic* wrapper fields inside a pooled,
 * serializable object, and maps five of them to and from a database row. Every measurement
 * property calls the inherited Validate() before it reads or writes its wrapper. New() clears all
 * fields so the pool can reuse the object, and Delete() only calls Validate(false). The table
 * layout, the written values and the reader share the same field-name constants, so columns stay
 * aligned. Voltages, current and impedance are stored as integers scaled by 1000.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data
{
	//this class can be used to get the last discharger data
	[Serializable]
	public class DischargerData : APoolable, IDischargerData
	{
		/// <summary>
		/// The wrappers are readonly, so each one lives as long as the instance and only its
		/// contents change, through Set and Reset.
		/// </summary>
		private readonly AtomicULong _timeMS = new AtomicULong();
		private readonly AtomicBool _fastChange = new AtomicBool();
		private readonly AtomicDouble _vBatUnLoad = new AtomicDouble();
		private readonly AtomicDouble _vBatLoad = new AtomicDouble();
		private readonly AtomicDouble _dischargeCurrent = new AtomicDouble();
		private readonly AtomicDouble _impedance = new AtomicDouble();
		private readonly AtomicDouble _capacityAh = new AtomicDouble();
		private readonly AtomicDouble _energyWh = new AtomicDouble();
		private readonly AtomicDouble _steerCurrent = new AtomicDouble();
		private readonly AtomicDouble _vBooster = new AtomicDouble();
		private readonly AtomicDouble _vDac = new AtomicDouble();
		private readonly AtomicDouble _vHighDischargerVoltage = new AtomicDouble();
		private readonly AtomicDouble _vLowDischargerVoltage = new AtomicDouble();
		private readonly AtomicDouble _inverterTemperature = new AtomicDouble();
		private readonly AtomicDouble _vDda = new AtomicDouble();

		/// <summary>
		/// The getter casts the AtomicULong to ulong explicitly; the other getters return their
		/// wrappers directly and rely on implicit conversions to bool or double.
		/// </summary>
		public ulong TimeMS
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return (ulong)_timeMS;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_timeMS.Set(value);
			}
		}

		public bool FastChange
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _fastChange;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_fastChange.Set(value);
			}
		}

		public double VBatUnLoad
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vBatUnLoad;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vBatUnLoad.Set(value);
			}
		}

		public double VBatLoad
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vBatLoad;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vBatLoad.Set(value);
			}
		}

		public double DischargeCurrent
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _dischargeCurrent;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_dischargeCurrent.Set(value);
			}
		}

		public double Impedance
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _impedance;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_impedance.Set(value);
			}
		}

		public double Capacity_Ah
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _capacityAh;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_capacityAh.Set(value);
			}
		}

		public double Energy_Wh
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _energyWh;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_energyWh.Set(value);
			}
		}

		public double SteerCurrent
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _steerCurrent;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_steerCurrent.Set(value);
			}
		}

		public double BoosterVoltage
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vBooster;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vBooster.Set(value);
			}
		}

		public double DacOutputVoltage
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vDac;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vDac.Set(value);
			}
		}

		/// <summary>
		/// Measured Voltage of the High Discharger Relays
		/// </summary>
		public double HighDischargerVoltage
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vHighDischargerVoltage;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vHighDischargerVoltage.Set(value);
			}
		}

		/// <summary>
		/// Measured Voltage of the Low Discharger Relays
		/// </summary>
		public double LowDischargerVoltage
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vLowDischargerVoltage;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vLowDischargerVoltage.Set(value);
			}
		}

		public double InverterTemperature
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _inverterTemperature;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_inverterTemperature.Set(value);
			}
		}

		/// <summary>
		/// Measured Voltage of the Analog Supply Voltage
		/// </summary>
		public double Vdda
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vDda;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vDda.Set(value);
			}
		}

		/// <summary>
		/// Fixed value not backed by a wrapper, so New() has nothing to reset for it.
		/// </summary>
		public DataSource Source { get { return DataSource.MeasurementPCB; } }

		#region APoolable Specific Functions

		/// <summary>
		/// Resets all fifteen wrappers directly rather than through the setters, so the per-setter
		/// Validate() does not run during the reset. The reset order differs from the field order,
		/// but each wrapper is reset exactly once.
		/// </summary>
		public override void New()
		{
			Validate(false);

			_fastChange.Reset();
			_energyWh.Reset();
			_capacityAh.Reset();
			_vBooster.Reset();
			_vDac.Reset();
			_steerCurrent.Reset();
			_vBatLoad.Reset();
			_vBatUnLoad.Reset();
			_dischargeCurrent.Reset();
			_impedance.Reset();
			_vHighDischargerVoltage.Reset();
			_vLowDischargerVoltage.Reset();
			_vDda.Reset();
			_inverterTemperature.Reset();

			_timeMS.Reset();
		}

		public override void Delete()
		{
			Validate(false);
		}

		#endregion APoolable Specific Functions

		#region Overrides

		/// <summary>
		/// Reads through the properties, so Validate() runs for each value read.
		/// </summary>
		public override string ToString()
		{
			// Picks one of two labels. When BoosterVoltage is exactly 0, the text reads "Booster
			// Voltage (0.000)". Any other value, NaN included since NaN never equals 0, prints
			// DacOutputVoltage instead, for example "Dac Voltage (1.250)".
			string booster = (BoosterVoltage == 0) ?
				string.Format("Booster Voltage ({0:0.000})", BoosterVoltage) :
				string.Format("Dac Voltage ({0:0.000})", DacOutputVoltage);

			// Only eight values appear. Capacity, energy, FastChange, the discharger relay
			// voltages and Vdda are left out.
			return string.Format("DischargeData: Time ({0}) VBatLoad ({1}) VBatUnload ({2}) DischargeCurrent ({3}) InverterTemperature ({4}) Steer Current ({5}) Impedance ({6}) {7}",
				TimeMS,
				VBatLoad,
				VBatUnLoad,
				DischargeCurrent,
				InverterTemperature,
				SteerCurrent,
				Impedance,
				booster);
		}
		#endregion Overrides

		#region IDatabaseObject implementation

		internal const double EmptyValue = Double.NaN;
		private const string _TableName = "DischargerResults";
		private const int _TableVersion = 1;
		private const string FieldID = "DischargerResultID";
		private const string FieldTimeMS = "TimeMS";
		private const string FieldVBatUnLoad = "VBatUnLoad";
		private const string FieldVBatLoad = "VBatLoad";
		private const string FieldDischargeCurrent = "DischargeCurrent";
		private const string FieldImpedance = "Impedance";


		public string TableName
		{
			get { return _TableName; }
		}

		public int TableVersion
		{
			get { return _TableVersion; }
		}

		/// <summary>
		/// A new dictionary is built on each call. FieldID is the auto-increment primary key and is
		/// absent from GetDatabaseValues, while the other five keys match the ones written there
		/// and read back in CreateFromDatabaseReader.
		/// </summary>
		public IDictionary<string, ISQLDataDescription> GetTableLayout()
		{
			IDictionary<string, ISQLDataDescription> tableLayout = new Dictionary<string, ISQLDataDescription>
				{
					{FieldID, new SQLDataDescription(typeof(int), canBeNull: false, primaryKey: true, autoIncrement: true)},
					{FieldTimeMS,new SQLDataDescription(typeof(ulong),canBeNull: false)},
					{FieldVBatUnLoad,new SQLDataDescription(typeof(int),canBeNull: false)},
					{FieldVBatLoad,new SQLDataDescription(typeof(int),canBeNull: false)},
					{FieldDischargeCurrent,new SQLDataDescription(typeof(int),canBeNull: false)},
					{FieldImpedance,new SQLDataDescription(typeof(int),canBeNull: false)}
				};

			return tableLayout;
		}

		/// <summary>
		/// Gets the database values.
		/// </summary>
		/// <returns></returns>
		public IDictionary<string, object> GetDatabaseValues()
		{
			// Each double is multiplied by 1000 and truncated toward zero by the int cast. An
			// Impedance of 0.0457 gives 45, which reads back as 0.045, and a current of -0.0015
			// gives -1. Scaled values must fit in int, which limits magnitudes to about 2,147,483.
			var data = new Dictionary<string, object>
				{
					{FieldTimeMS, TimeMS},
					{FieldVBatUnLoad, (int)(VBatUnLoad * 1000)},
					{FieldVBatLoad, (int)(VBatLoad * 1000)},
					{FieldDischargeCurrent, (int)(DischargeCurrent * 1000)},
					{FieldImpedance, (int)(Impedance * 1000)}
				};

			return data;
		}

		/// <summary>
		/// Neither reads nor changes this instance. It looks up the five columns by name, reads
		/// TimeMS as a 64-bit integer and the others as 32-bit, and returns a separate pooled
		/// object.
		/// </summary>
		public IDischargerData CreateFromDatabaseReader(IDataReader reader)
		{
			return CreateFromDatabaseValues(reader.GetInt64(reader.GetOrdinal(FieldTimeMS)),
				reader.GetInt32(reader.GetOrdinal(FieldVBatUnLoad)),
				reader.GetInt32(reader.GetOrdinal(FieldVBatLoad)),
				reader.GetInt32(reader.GetOrdinal(FieldDischargeCurrent)),
				reader.GetInt32(reader.GetOrdinal(FieldImpedance)));
		}


		/// <summary>
		/// Writes the private wrappers directly, so the setters and their Validate() calls are
		/// skipped. Dividing by 1000.0 undoes the scaling used on write, so 12345 becomes 12.345.
		/// Only these five fields are set, and the other ten keep whatever the pooled object
		/// already holds. The long time value is cast to ulong.
		/// </summary>
		private static IDischargerData CreateFromDatabaseValues(
			long timeMS,
			int vBatUnload,
			int vBatLoad,
			int dischargeCurrent,
			int impedance)
		{
			var dischargerData = ObjectPool.New<DischargerData>();

			dischargerData._timeMS.Set((ulong)timeMS);
			dischargerData._vBatUnLoad.Set(vBatUnload / 1000.0);
			dischargerData._vBatLoad.Set(vBatLoad / 1000.0);
			dischargerData._dischargeCurrent.Set(dischargeCurrent / 1000.0);
			dischargerData._impedance.Set(impedance / 1000.0);

			return dischargerData;
		}

		#endregion IDatabaseObject implementation

	}
}
