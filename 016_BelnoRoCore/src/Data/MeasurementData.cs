/*
 * Stores one measurement result as a timestamp, the GUID of the plugin that produced it and that
 * plugin's data as a string, in atomic fields guarded by Validate. Interpretation is left to
 * PluginManager, which looks the plugin up by GUID for the display name, the type check and
 * Dictify. The class also maps results to the MeasurementResults table: GetDatabaseValues writes a
 * row, and CreateFromDatabaseReader builds a fresh pooled object from one.
 */
using System.Collections.Generic;
using System.Data;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data.DataBase;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Core.Data
{
	public class MeasurementData : APoolable, IMeasurementData, IDatabaseObject<IMeasurementData>
	{
		#region SQL

		private const string _TableName = "MeasurementResults";
		private const int _TableVersion = 1;
		private const string FieldID = "MeasurementResultID";
		private const string FieldTimeMS = "TimeMS";
		private const string FieldGUID = "PluginGUID";
		private const string FieldData = "PluginData";
		#endregion

		#region Atomix Types
		private readonly AtomicULong _timeMS = new AtomicULong();
		private readonly AtomicObject<string> _pluginGUID = new AtomicObject<string>();
		private readonly AtomicObject<string> _pluginData = new AtomicObject<string>();
		#endregion

		public ulong TimeMS
		{
			get { Validate(); return (ulong)_timeMS; }
			set { Validate(); _timeMS.Set(value); }
		}

		public string PluginGuid
		{
			get { Validate(); return (string)_pluginGUID; }
			set { Validate(); _pluginGUID.Set(value); }
		}

		public string PluginData
		{
			get { Validate(); return (string)_pluginData; }
			set { Validate(); _pluginData.Set(value); }
		}

		public IDictionary<string, ValidatableValue> Dictify(ILogger logger, ISettingsHandler settings, ReadMode displayMode, DictifyCache cache)
		{
			return PluginManager.DictifyMeasurementResults(logger, cache, this, settings, displayMode);
		}

		/// <summary>
		/// Falls back to a placeholder name when no generator is found for this result's GUID.
		/// </summary>
		public string PluginName => PluginManager.GetMeasurementGenerator(this)?.GeneratorName ?? "[MISSING PLUGIN]";

		/// <summary>
		/// Reads the raw field without Validate, unlike the other members.
		/// </summary>
		public bool IsBatteryIdentificationProvider => PluginManager.IsGUIDPluginOfType<IBatteryIdentificationProvider>((string)_pluginGUID);

		public override void New()
		{
			Validate(false);
			_timeMS.Reset();
			// Clears both strings so a reused object carries nothing from its previous use.
			_pluginData.Set(null);
			_pluginGUID.Set(null);
		}

		public override void Delete()
		{
			Validate(false);
		}

		public string TableName => _TableName;

		public int TableVersion => _TableVersion;

		public IDictionary<string, ISQLDataDescription> GetTableLayout()
		{
			return new Dictionary<string, ISQLDataDescription>
			{
				{ FieldID, new SQLDataDescription(typeof(int), canBeNull: false, primaryKey: true, autoIncrement: true) },
				{ FieldTimeMS, new SQLDataDescription(typeof(ulong), canBeNull: false) },
				{ FieldGUID, new SQLDataDescription(typeof(string), canBeNull: false)},
				{ FieldData, new SQLDataDescription(typeof(string), canBeNull: false)}
			};
		}

		public IDictionary<string, object> GetDatabaseValues()
		{
			// The ID column is left out because the layout marks it auto-increment.
			var ret = new Dictionary<string, object>
			{
				{ FieldTimeMS, TimeMS },
				{ FieldGUID, PluginGuid },
				{ FieldData, PluginData },
			};
			return ret;
		}

		/// <summary>
		/// Acts as a factory: it returns a new pooled object and leaves this instance unchanged.
		/// </summary>
		public IMeasurementData CreateFromDatabaseReader(IDataReader reader)
		{
			return CreateFromDatabaseValues(
				(ulong)reader.GetInt64(reader.GetOrdinal(FieldTimeMS)),
				reader.GetString(reader.GetOrdinal(FieldGUID)),
				reader.GetString(reader.GetOrdinal(FieldData))
				);
		}

		private static IMeasurementData CreateFromDatabaseValues(ulong timeMS, string guid, string data)
		{
			MeasurementData obj = ObjectPool.New<MeasurementData>();
			obj._timeMS.Set(timeMS);
			obj._pluginGUID.Set(guid);
			obj._pluginData.Set(data);
			return obj;
		}
	}
}
