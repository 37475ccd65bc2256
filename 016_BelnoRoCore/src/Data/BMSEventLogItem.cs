/*
 * Maps one event log entry to and from the BMSEventLog table. GetTableLayout describes the four
 * columns, GetDatabaseValues supplies the values to write, and CreateFromDatabaseReader turns one
 * reader row into a new item. The DateTime is stored as a ulong timestamp through
 * Utils.ToTimestamp and converted back with Utils.FromTimestamp. LogMessage and ReportColumns are
 * not stored and exist only in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data
{
    public class BMSEventLogItem : IBMSEventLogItem, IDatabaseObject<IBMSEventLogItem>
    {
        private const string _TableName = @"BMSEventLog";
        private const int _TableVersion = 1;

        private const string FieldIndex = @"LogID";
        private const string FieldDateTime = @"DateTime";
        private const string FieldLogCode = @"LogCode";
        private const string FieldExtraData = @"ExtraData";

        public int Index { get; set; }
        public DateTime DateTime { get; set; }
        public int LogCode { get; set; }
        public string LogMessage { get; set; }
        public string ExtraData { get; set; }
        public string[] ReportColumns { get; set; }

        public string TableName => _TableName;
        public int TableVersion => _TableVersion;

        public IDictionary<string, ISQLDataDescription> GetTableLayout()
        {
            var l = new Dictionary<string, ISQLDataDescription>();
            // LogID is declared with extra flags that the other columns lack, and it is absent
            // from GetDatabaseValues, so its value only comes back on read.
            l.Add(FieldIndex, new SQLDataDescription(typeof(int), false, true, true));
            l.Add(FieldDateTime, new SQLDataDescription(typeof(ulong), false));
            l.Add(FieldLogCode, new SQLDataDescription(typeof(int), false));
            l.Add(FieldExtraData, new SQLDataDescription(typeof(string), false));

            return l;
        }

        public IDictionary<string, object> GetDatabaseValues()
        {
            return new Dictionary<string, object>()
            {
                {FieldDateTime, Utils.ToTimestamp(DateTime)},
                {FieldLogCode, LogCode},
                {FieldExtraData, ExtraData}
            };
        }

        public IBMSEventLogItem CreateFromDatabaseReader(IDataReader reader)
        {
            // DateTime is read as Int64 and cast to ulong to match the ulong type declared for
            // that column in the layout.
            return CreateFromDatabaseValues(
                reader.GetInt32(reader.GetOrdinal(FieldIndex)),
                (ulong) reader.GetInt64(reader.GetOrdinal(FieldDateTime)),
                reader.GetInt32(reader.GetOrdinal(FieldLogCode)),
                reader.GetString(reader.GetOrdinal(FieldExtraData)));
        }

        private IBMSEventLogItem CreateFromDatabaseValues(
            int index,
            ulong dateTime,
            int logCode,
            string extraData)
        {
            // A new item is returned and this instance is left unchanged; LogMessage and
            // ReportColumns stay null on the result.
            return new BMSEventLogItem()
            {
                Index = index,
                DateTime = Utils.FromTimestamp(dateTime),
                LogCode = logCode,
                ExtraData = extraData
            };
        }

        public override string ToString()
        {
            // With ReportColumns null the result is "<< EMPTY >>"; with {"A", "B"} it is "A - B".
            return string.Join(@" - ", ReportColumns ?? new [] {@"<< EMPTY >>"});
        }
    }
}
