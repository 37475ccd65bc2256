using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.DataBase;
using BelnoRo.Core.Data.Dynamics;
using NumericType = System.Double;
using TimePointType = System.UInt64;

namespace BelnoRo.Logic.Data
{
	/// <summary>
	/// Data point read from a battery's own management system. The parameterless constructor keeps
	/// the type usable by XmlSerializer, which needs a public default constructor.
	/// </summary>
	[Serializable]
	public class BMSChargeDataPoint : IChargerData
	{
		public BMSChargeDataPoint()
		{
		}

		/// <summary>
		/// Constructor of new Data point.
		/// </summary>
		/// <param name="timeMs"></param>
		/// <param name="vBat"></param>
		/// <param name="chargeCurrent"></param>
		/// <param name="capacityAh"></param>
		/// <param name="energyWh"></param>
		internal BMSChargeDataPoint(TimePointType timeMs, NumericType vBat, NumericType chargeCurrent, NumericType capacityAh, NumericType energyWh)
		{
			TimeMS = timeMs;
			VBat = vBat;
			ChargeCurrent = chargeCurrent;
			Capacity_Ah = capacityAh;
			Energy_Wh = energyWh;
		}

		#region IChargerData Members

		/// <summary>
		/// The time this state was taken
		/// </summary>
		public TimePointType TimeMS { get; set; }


		/// <summary>
		/// The capacity of the battery in Ah at this point
		/// </summary>
		public NumericType Capacity_Ah { get; set; }
		/// <summary>
		/// The energy of the battery in wH at this point
		/// </summary>
		public NumericType Energy_Wh { get; set; }

		/// <summary>
		/// Battery voltage while this state
		/// </summary>
		public NumericType VBat { get; set; }

		/// <summary>
		/// Charging current
		/// </summary>
		public NumericType ChargeCurrent { get; set; }

		public bool FastChange { get; set; }  
		public double BoosterVoltage { get; set; }
		public double DacOutputVoltage { get; set; }
		public double HighDischargerVoltage { get; set; }
		public double LowDischargerVoltage { get; set; }
		public double Vdda { get; set; }

		/// <summary>
		/// Fixed to the BMS for every instance, so it is excluded from XML output.
		/// </summary>
		[XmlIgnore]
		public DataSource Source => DataSource.BMS;

		#region Not in use yet!
		/// <summary>
		/// The database members return null or zero, so callers that build a table layout or read
		/// values get nothing to store.
		/// </summary>
		[XmlIgnore]
		public string TableName => null;

		[XmlIgnore]
		public int TableVersion => 0;

		public IDictionary<string, ISQLDataDescription> GetTableLayout()
		{
			return null;
		}

		public IDictionary<string, object> GetDatabaseValues()
		{
			return null;
		}

		public IChargerData CreateFromDatabaseReader(IDataReader reader)
		{
			return null;
		}
		#endregion

		/// <summary>
		/// Take and Release do nothing, so instances keep no reference count or pool state.
		/// </summary>
		public void Take()
		{
		}

		public void Release()
		{
		}
		#endregion
	};
}
