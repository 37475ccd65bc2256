using BelnoRo.Core.Data;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// The event log read from a BMS; EventLog is null when nothing was read.
    /// </summary>
    public class BMSEventLogData
    {
        public BMSEventLogData(IEnumerable<IBMSEventLogItem> eventLog)
        {
            EventLog = eventLog as List<IBMSEventLogItem> ?? eventLog?.ToList();
        }

        public List<IBMSEventLogItem> EventLog { get; }
    }
}
