using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.DataBase;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Logging;
using Microsoft.Data.Sqlite;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// The store of one battery slot (its .slot file) or of one finished result (the .bctdata file
    /// made from it by Duplicate): an SQLite database with a table per data class, laid out as the
    /// class's GetTableLayout describes it, and a key/value table with the serialized slot, the
    /// state machine version and the version of each table. Points are written as they are added;
    /// Commit stores the slot state. One connection serves all threads, one call at a time.
    /// </summary>
    public class AnalysisDatabase : IDisposable
    {
        private const string StateTable = "ApplicationState";
        private const string KeyBatterySlot = "BatterySlot";
        private const string KeyStateMachineVersion = "StateMachineVersion";

        private static readonly IDatabaseObject<IDischargerData> DischargerTable = new DischargerData();
        private static readonly IDatabaseObject<IChargerData> ChargerTable = new ChargerData();
        private static readonly IDatabaseObject<IMeasurementData> MeasurementTable = new MeasurementData();
        private static readonly IDatabaseObject<IDynamicDataDescription> DescriptionTable = new DynamicDataDescription();
        private static readonly IDatabaseObject<IDynamicData> DynamicTable = new DynamicData();
        private static readonly IDatabaseObject<IBMSEventLogItem> EventLogTable = new BMSEventLogItem();

        private readonly object _mutex = new object();
        private readonly bool _readOnly;
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        private Func<string> _applicationStateGetter;

        /// <summary>
        /// Opens the store at path; createNew replaces a file that is there with an empty store.
        /// A read-only store (an opened result file) is never written.
        /// </summary>
        public AnalysisDatabase(string path, bool readOnly, bool createNew, ILogger logger)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
            Logger = logger;
            _readOnly = readOnly;

            if (createNew && !readOnly)
            {
                var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                if (File.Exists(path))
                    File.Delete(path);
            }
            else if (!File.Exists(path))
            {
                throw new FileNotFoundException("The analysis database does not exist", path);
            }

            _connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = readOnly ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWriteCreate,
                Pooling = false
            }.ToString());
            try
            {
                _connection.Open();
                if (readOnly)
                    return;

                CreateTables();
                if (createNew)
                    UpdateStateMachineVersion();
            }
            catch
            {
                // a file that is no store of this kind is released, so that it can be replaced
                Dispose();
                throw;
            }
        }

        public string Path { get; }

        public ILogger Logger { get; }

        /// <summary>
        /// The version of the application that stored the slot state; null when none is stored.
        /// </summary>
        public Version StateMachineVersion
        {
            get
            {
                var value = GetState(KeyStateMachineVersion);
                return Version.TryParse(value, out var version) ? version : null;
            }
        }

        public void UpdateStateMachineVersion()
        {
            SetState(KeyStateMachineVersion, LogicRelease.ApplicationVersion.ToString());
        }

        /// <summary>
        /// The serialized battery slot last committed, or an empty string.
        /// </summary>
        public string GetBatterySlotXmlData()
        {
            return GetState(KeyBatterySlot) ?? "";
        }

        /// <summary>
        /// Where Duplicate takes the slot state that goes into the copy.
        /// </summary>
        public void SetApplicationStateGetter(Func<string> applicationStateGetter)
        {
            _applicationStateGetter = applicationStateGetter;
        }

        /// <summary>
        /// Stores the slot state (a null state keeps the stored one) and then calls done.
        /// </summary>
        public void Commit(Action done, string batterySlotData)
        {
            if (batterySlotData != null)
                SetState(KeyBatterySlot, batterySlotData);
            done?.Invoke();
        }

        /// <summary>
        /// Copies the store, with the slot state of this moment, to path (the result file).
        /// </summary>
        public void Duplicate(string path, bool overwrite)
        {
            if (File.Exists(path))
            {
                if (!overwrite)
                    throw new IOException("The file already exists: " + path);
                File.Delete(path);
            }

            var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            var state = _applicationStateGetter?.Invoke();
            if (state != null && !_readOnly)
                SetState(KeyBatterySlot, state);

            lock (_mutex)
            {
                using (var copy = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
                {
                    copy.Open();
                    _connection.BackupDatabase(copy);
                }
            }
        }

        /// <summary>
        /// Called once a loaded slot has been shown; the store reads its points on demand, so
        /// nothing is held for the load.
        /// </summary>
        public void LoadFinished()
        {
            Logger?.Debug(Source.Database, "Loaded analysis database {0}", Path);
        }

        #region Adding
        public void Add(IDischargerData data) => Insert(data);

        public void Add(IChargerData data) => Insert(data);

        public void Add(IMeasurementData data) => Insert(data);

        public void Add(IDynamicDataDescription[] descriptions) => InsertAll(descriptions);

        public void Add(IDynamicData[] values) => InsertAll(values);

        public void Add(IBMSEventLogItem[] items) => InsertAll(items);
        #endregion

        #region Reading
        public List<IDischargerData> GetDischargerPointList() => Read(DischargerTable);

        public List<IChargerData> GetChargerPointList() => Read(ChargerTable);

        public List<IMeasurementData> GetMeasurementDataPointList() => Read(MeasurementTable);

        public List<IDynamicDataDescription> GetDynamicDataDescriptions() => Read(DescriptionTable);

        public List<IBMSEventLogItem> GetBMSEventLogItems() => Read(EventLogTable);

        /// <summary>
        /// The stored dynamic values, each with the description it was stored under.
        /// </summary>
        public List<IDynamicData> GetDynamicDataPointList()
        {
            var descriptions = GetDynamicDataDescriptions().ToDictionary(d => d.ID);
            var values = Read(DynamicTable);
            foreach (var value in values)
                if (descriptions.TryGetValue(value.DescriptionID, out var description))
                    value.ApplyDescription(description);
            return values;
        }
        #endregion

        #region Clearing
        /// <summary>
        /// Empties the charger table (a recharge replaces the points of the precharge).
        /// </summary>
        public void ClearChargerPoint()
        {
            Clear(ChargerTable.TableName);
        }

        /// <summary>
        /// Empties the tables of measured points for the next cycle of the analysis.
        /// </summary>
        public void ClearDataPoints()
        {
            Clear(DischargerTable.TableName, ChargerTable.TableName, MeasurementTable.TableName, DynamicTable.TableName, EventLogTable.TableName);
        }

        /// <summary>
        /// Empties every data table for a new analysis.
        /// </summary>
        public void Reset()
        {
            Clear(DischargerTable.TableName, ChargerTable.TableName, MeasurementTable.TableName, DescriptionTable.TableName, DynamicTable.TableName, EventLogTable.TableName);
        }
        #endregion

        public void Dispose()
        {
            lock (_mutex)
            {
                _connection?.Dispose();
                _connection = null;
            }
        }

        #region SQL
        private void CreateTables()
        {
            Execute($"CREATE TABLE IF NOT EXISTS {StateTable} (Key TEXT PRIMARY KEY NOT NULL, Value TEXT)");
            CreateTable(DischargerTable);
            CreateTable(ChargerTable);
            CreateTable(MeasurementTable);
            CreateTable(DescriptionTable);
            CreateTable(DynamicTable);
            CreateTable(EventLogTable);
        }

        private void CreateTable<T>(IDatabaseObject<T> table) where T : IDatabaseObject<T>
        {
            var columns = table.GetTableLayout().Select(c => c.Key + " " + ColumnDefinition(c.Value));
            Execute($"CREATE TABLE IF NOT EXISTS {table.TableName} ({string.Join(", ", columns)})");
            SetState("TableVersion." + table.TableName, table.TableVersion.ToString());
        }

        private static string ColumnDefinition(ISQLDataDescription column)
        {
            var type = column.Type;
            string sqlType;
            if (type == typeof(string))
                sqlType = "TEXT";
            else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                sqlType = "REAL";
            else if (type == typeof(byte[]))
                sqlType = "BLOB";
            else
                sqlType = "INTEGER";

            if (column.PrimaryKey)
                return sqlType + " PRIMARY KEY" + (column.AutoIncrement ? " AUTOINCREMENT" : "");
            return sqlType + (column.CanBeNull ? "" : " NOT NULL");
        }

        private void Insert<T>(T item) where T : IDatabaseObject<T>
        {
            if (item != null)
                InTransaction(() => InsertRow(item));
        }

        private void InsertAll<T>(T[] items) where T : IDatabaseObject<T>
        {
            if (items != null)
                InTransaction(() => Array.ForEach(items, InsertRow));
        }

        /// <summary>
        /// Rows whose key is not counted by the database (dynamic data descriptions) replace the
        /// row stored under the same key.
        /// </summary>
        private void InsertRow<T>(T item) where T : IDatabaseObject<T>
        {
            var values = item.GetDatabaseValues();
            var names = values.Keys.ToArray();
            using (var command = NewCommand($"INSERT OR REPLACE INTO {item.TableName} ({string.Join(", ", names)}) " +
                                            $"VALUES ({string.Join(", ", names.Select((n, i) => "$p" + i))})"))
            {
                for (var i = 0; i < names.Length; i++)
                    command.Parameters.AddWithValue("$p" + i, ToDatabaseValue(values[names[i]]));
                command.ExecuteNonQuery();
            }
        }

        private static object ToDatabaseValue(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case Enum e:
                    return Convert.ToInt64(e);
                case ulong u:
                    return unchecked((long)u);
                case uint u:
                    return (long)u;
                default:
                    return value;
            }
        }

        private List<T> Read<T>(IDatabaseObject<T> table) where T : IDatabaseObject<T>
        {
            var list = new List<T>();
            lock (_mutex)
            {
                using (var command = NewCommand($"SELECT * FROM {table.TableName} ORDER BY rowid"))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        list.Add(table.CreateFromDatabaseReader(reader));
            }

            return list;
        }

        private void Clear(params string[] tableNames)
        {
            InTransaction(() => Array.ForEach(tableNames, name => Execute("DELETE FROM " + name)));
        }

        private string GetState(string key)
        {
            lock (_mutex)
            {
                using (var command = NewCommand($"SELECT Value FROM {StateTable} WHERE Key = $key"))
                {
                    command.Parameters.AddWithValue("$key", key);
                    return command.ExecuteScalar() as string;
                }
            }
        }

        private void SetState(string key, string value)
        {
            lock (_mutex)
            {
                using (var command = NewCommand($"INSERT OR REPLACE INTO {StateTable} (Key, Value) VALUES ($key, $value)"))
                {
                    command.Parameters.AddWithValue("$key", key);
                    command.Parameters.AddWithValue("$value", (object)value ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        private void Execute(string sql)
        {
            lock (_mutex)
            {
                using (var command = NewCommand(sql))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the writes of one call as one transaction, so a batch reaches the file at once.
        /// </summary>
        private void InTransaction(Action writes)
        {
            lock (_mutex)
            {
                _transaction = _connection.BeginTransaction();
                try
                {
                    writes();
                    _transaction.Commit();
                }
                finally
                {
                    _transaction.Dispose();
                    _transaction = null;
                }
            }
        }

        private SqliteCommand NewCommand(string sql)
        {
            var command = _connection.CreateCommand();
            command.Transaction = _transaction;
            command.CommandText = sql;
            return command;
        }
        #endregion
    }
}
