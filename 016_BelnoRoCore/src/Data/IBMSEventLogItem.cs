using System;
using BelnoRo.Core.Annotations;
using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data
{
    /// <summary>
    /// BMS event log entry that is also a database row.
    /// </summary>
    public interface IBMSEventLogItem : IDatabaseObject<IBMSEventLogItem>
    {
        /// <summary>
        /// Gets the log entry's index.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the log entry's DateTime (time measured by WinXP machine, not BMS).
        /// </summary>
        DateTime DateTime { get; }

        /// <summary>
        /// Gets the log code provided by the BMS.
        /// </summary>
        int LogCode { get; }

        /// <summary>
        /// Gets the log message as read from BMS.
        /// </summary>
        string LogMessage { get; }

        /// <summary>
        /// Gets extra Log data from BMS, displayed as string variable.
        /// </summary>
        string ExtraData { get; }

        /// <summary>
        /// Necessary for the database to memorize which columns were selected for reporting.
        /// </summary>
        [CanBeNull]
        string[] ReportColumns { get; set; }

    }
}
