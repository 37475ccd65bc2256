using BelnoRo.Core.Data;

namespace BelnoRo.BMS.FENRETO.EventLog
{
    /// <summary>
    /// One event of the log as the report shows it.
    /// </summary>
    public interface IEvent
    {
        /// <summary>
        /// In the order of the plugin's EventLogColumnHeaders: date, event, extra information.
        /// </summary>
        string[] ReportColumns { get; }
    }

    public class Event : IEvent
    {
        private readonly IBMSEventLogItem _item;

        private Event(IBMSEventLogItem item)
        {
            _item = item;
        }

        /// <summary>
        /// Works as well for an item read back from the database, which carries no message.
        /// </summary>
        public static IEvent Parse(IBMSEventLogItem item) => new Event(item);

        public static string GetLogMessage(int logCode) => $"Event 0x{logCode:X4}";

        public string[] ReportColumns => new[] { _item.DateTime.ToString("yyyy-MM-dd HH:mm:ss"), GetLogMessage(_item.LogCode), _item.ExtraData };
    }
}
