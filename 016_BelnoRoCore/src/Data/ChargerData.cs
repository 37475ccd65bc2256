/*
 * Holds the latest charger measurements in Atomic* wrapper fields inside a pooled object, and maps
 * three of them to and from a database row. Every measurement property calls the inherited
 * Validate() before it reads or writes its wrapper. New() clears all fields so the pool can reuse
 * the object, and Delete() only calls Validate(false). GetTableLayout, GetDatabaseValues and
 * CreateFromDatabaseReader share the same field-name constants, so the columns written and read
 * always match. Voltage and current are stored as integers scaled by 1000.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data
{
	//this class can be used to get the last charger data
	public class ChargerData : APoolable, IChargerData
	{
		/// <summary>
		/// The wrappers are readonly, so each one lives as long as the instance and only its
		/// contents change, through Set and Reset.
		/// </summary>
		private readonly AtomicULong _timeMS = new AtomicULong();
		private readonly AtomicBool _fastChange = new AtomicBool();
		private readonly AtomicDouble _capacityAh = new AtomicDouble();
		private readonly AtomicDouble _energyWh = new AtomicDouble();
		private readonly AtomicDouble _vBat = new AtomicDouble();
		private readonly AtomicDouble _chargeCurrent = new AtomicDouble();
		private readonly AtomicDouble _vBooster = new AtomicDouble();
		private readonly AtomicDouble _vDac = new AtomicDouble();
		private readonly AtomicDouble _vHighDischargerVoltage = new AtomicDouble();
		private readonly AtomicDouble _vLowDischargerVoltage = new AtomicDouble();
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

		/// <summary>
		/// Battery Voltage measured by the Charge device
		/// </summary>
		public double VBat
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _vBat;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_vBat.Set(value);
			}
		}

		/// <summary>
		/// Charge current measured by the charge device
		/// </summary>
		public double ChargeCurrent
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				Validate();
				return _chargeCurrent;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				Validate();
				_chargeCurrent.Set(value);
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
		/// Resets each of the eleven wrappers directly rather than through the properties, so the
		/// Validate() in each setter does not run during the reset.
		/// </summary>
		public override void New()
		{
			Validate(false);

			_fastChange.Reset();
			_capacityAh.Reset();
			_energyWh.Reset();
			_vBat.Reset();
			_chargeCurrent.Reset();
			_vBooster.Reset();
			_vDac.Reset();
			_vHighDischargerVoltage.Reset();
			_vLowDischargerVoltage.Reset();
			_vDda.Reset();

			_timeMS.Reset();
		}

		public override void Delete()
		{
			Validate(false);
		}

		#endregion APoolable Specific Functions

		#region Overrides

		/// <summary>
		/// Reads through the properties, so Validate() runs once for each of the three values
		/// shown.
		/// </summary>
		public override string ToString()
		{
			return Utils.Format("ChargerData: TimeMS ({0}) VBat ({1}) ChargeCurrent ({2})",
				TimeMS,
				VBat,
				ChargeCurrent);
		}
		#endregion Overrides

		#region IDatabaseObject implementation

		internal const double EmptyValue = Double.NaN;
		private const string _TableName = "ChargerResults";
		private const int _TableVersion = 1;
		private const string FieldID = "ChargerResultID";
		private const string FieldTimeMS = "TimeMS";
		private const string FieldVBat = "VBat";
		private const string FieldChargeCurrent = "ChargeCurrent";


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
		/// absent from GetDatabaseValues, while the other three keys match the ones written there
		/// and read back in CreateFromDatabaseReader.
		/// </summary>
		public IDictionary<string, ISQLDataDescription> GetTableLayout()
		{
			IDictionary<string, ISQLDataDescription> tableLayout = new Dictionary<string, ISQLDataDescription>
				{
					{FieldID, new SQLDataDescription(typeof(int), canBeNull: false, primaryKey: true, autoIncrement: true)},
					{FieldTimeMS,new SQLDataDescription(typeof(ulong),canBeNull: false)},
					{FieldVBat,new SQLDataDescription(typeof(int),canBeNull: false)},
					{FieldChargeCurrent,new SQLDataDescription(typeof(int),canBeNull: false)}
				};

			return tableLayout;
		}

		/// <summary>
		/// Gets the database values.
		/// </summary>
		/// <returns></returns>
		public IDictionary<string, object> GetDatabaseValues()
		{
			// The int cast truncates toward zero. For example, VBat 12.3456 × 1000 gives 12345,
			// which reads back as 12.345, so anything finer than a thousandth is lost. Scaled
			// values must fit in int, which limits magnitudes to about 2,147,483.
			var data = new Dictionary<string, object>
				{
					{FieldTimeMS, TimeMS},
					{FieldVBat, (int)(VBat * 1000)},
					{FieldChargeCurrent, (int)(ChargeCurrent * 1000)}
				};

			return data;
		}

		/// <summary>
		/// Neither reads nor changes this instance. It looks up the three columns by name, reads
		/// TimeMS as a 64-bit integer, and returns a separate pooled object.
		/// </summary>
		public IChargerData CreateFromDatabaseReader(IDataReader reader)
		{
			return CreateFromDatabaseValues(reader.GetInt64(reader.GetOrdinal(FieldTimeMS)),
				reader.GetInt32(reader.GetOrdinal(FieldVBat)),
				reader.GetInt32(reader.GetOrdinal(FieldChargeCurrent)));
		}

		/// <summary>
		/// Writes the private wrappers directly, so the setters and their Validate() calls are
		/// skipped. Dividing by 1000.0 undoes the scaling, so 12345 becomes 12.345. Only these
		/// three fields are set, and the rest keep whatever the pooled object already holds.
		/// </summary>
		private static IChargerData CreateFromDatabaseValues(
			long timeMS,
			int vBat,
			int chargeCurrent)
		{
			var chargerData = ObjectPool.New<ChargerData>();

			chargerData._timeMS.Set((ulong)timeMS);
			chargerData._vBat.Set(vBat / 1000.0);
			chargerData._chargeCurrent.Set(chargeCurrent / 1000.0);

			return chargerData;
		}

		#endregion IDatabaseObject implementation

	}
}
