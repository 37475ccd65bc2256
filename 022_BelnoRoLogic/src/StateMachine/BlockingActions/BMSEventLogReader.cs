using System.IO;
using System.Linq;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Logic.StateMachine.BlockingActions
{
    /// <summary>
    /// Reads the event log of the battery's BMS into a CSV file, or runs one of the BMS service
    /// commands (erase log, set time, ...), with the plug-in of the chosen profile. Arguments: the
    /// event-log plug-in, the CSV path and the command.
    /// </summary>
    public class BMSEventLogReader : BlockingAction
    {
        public override string Name => "BMS event log reader";

        public override LogicState LogicState => LogicState.ReadEventLog;

        public override object[] GetAvailableStartArguments() => BatteryDB.GetAllProfilesSupporting<IBMSEventLogPlugin>();

        protected override bool TryStart(object[] arguments)
        {
            if (!TryGetPlugin(arguments, out IBMSEventLogPlugin plugin))
                return false;

            var path = arguments.OfType<string>().FirstOrDefault();
            var command = arguments.OfType<BmsCommand>().DefaultIfEmpty(BmsCommand.ReadBmsEventLog).First();
            if (command != BmsCommand.ReadBmsEventLog)
                return plugin.DoCommand(command, (sender, response, result) => Finish(result?.Type ?? MessageType.Info, result?.Message));

            return plugin.ReadBMSEventLog((guid, response, eventLog, result) =>
            {
                if (eventLog?.EventLog != null && plugin.TranslateBMSEventLog(eventLog) && path != null)
                {
                    var lines = eventLog.EventLog.Select(item => string.Join(";", item.ReportColumns ?? new string[0]));
                    // the default path is on the desktop, which a new user under Mono may not have yet
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    File.WriteAllLines(path, new[] { string.Join(";", plugin.EventLogColumnHeaders ?? new string[0]) }.Concat(lines));
                    UI?.LogLine($"{eventLog.EventLog.Count} events written to {path}");
                }

                Finish(result?.Type ?? MessageType.Info, result?.Message);
            });
        }
    }
}
