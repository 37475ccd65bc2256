using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.BMS.FENRETO.EventLog;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// The event log: the preparation starts a readout, reads the number of entries and then one
    /// entry per read of the log data register. An entry is 12 bytes: the UTC time in seconds since
    /// 1970, the event code (a word), five bytes of extra information and a CRC-8 over the eleven
    /// bytes before it.
    /// </summary>
    [Serializable]
    public class LogParserRegisterSet : ICustomRegisterSet
    {
        private const int EntryLength = 12;

        private readonly IBatterySlotBase _slot;
        private readonly List<byte[]> _entries = new List<byte[]>();
        private Action<object, ISBSResponse> _ready;

        internal LogControlRegister LogControl;
        /// <summary>
        /// Read only by the preparation, never by the walker.
        /// </summary>
        internal ByteArrayRegister LogData;

        public LogParserRegisterSet(FENRETO bms, IBatterySlotBase slot)
        {
            _slot = slot;
            LogControl = new LogControlRegister(bms, ReadMode.ReadCompleteLog);
            LogData = new ByteArrayRegister(bms, Registers.LogData, ReadMode.None, "Log entry", EntryLength);
        }

        IRegisterSet[] IRegisterSet.GetRegisterSets => new IRegisterSet[] { this };

        public bool PrepareRegisterSetReadout(Action<object, ISBSResponse> ready)
        {
            _ready = ready;
            _entries.Clear();
            return LogControl.StartReadout((sender, response) => Continue(response, () => LogControl.Read(EntryRead)));
        }

        private void EntryRead(object sender, ISBSResponse response)
        {
            if (sender == LogData && response?.Success == true)
            {
                _entries.Add(LogData.Value);
            }
            Continue(response, () => _entries.Count < LogControl.Value ? LogData.Read(EntryRead) : Finish(response));
        }

        /// <summary>
        /// A failed step ends the readout with its response; a step that cannot start ends it with
        /// the entries read so far.
        /// </summary>
        private void Continue(ISBSResponse response, Func<bool> next)
        {
            if (response?.Success != true || !next())
            {
                Finish(response);
            }
        }

        private bool Finish(ISBSResponse response)
        {
            _slot?.LogInfo(Source.BMSCommunication, "FENRETO event log: {0} of {1} entries read", _entries.Count, LogControl.Value);
            var ready = _ready;
            _ready = null;
            ready?.Invoke(this, response);
            return true;
        }

        /// <summary>
        /// The entries of data, or of the last readout when data is null; entries whose CRC does not
        /// match are left out.
        /// </summary>
        internal IEnumerable<IBMSEventLogItem> GetLogLines(byte[] data)
        {
            var entries = data == null ? _entries : Enumerable.Range(0, data.Length / EntryLength).Select(i => data.Skip(i * EntryLength).Take(EntryLength).ToArray());
            return entries
                .Where(e => FENRETO.CRC.CalculateStd(e.Take(EntryLength - 1).ToArray()) == e[EntryLength - 1])
                .Select((e, i) => (IBMSEventLogItem)new BMSEventLogItem
                {
                    Index = i,
                    DateTime = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToUInt32(e, 0)).UtcDateTime,
                    LogCode = BitConverter.ToUInt16(e, 4),
                    LogMessage = Event.GetLogMessage(BitConverter.ToUInt16(e, 4)),
                    ExtraData = e.Skip(6).Take(5).ToArray().ToAsciiArray()
                });
        }
    }
}
