using System.Linq;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Measurement;

namespace BelnoRo.Logic.StateMachine.BlockingActions
{
    /// <summary>
    /// Reads all registers of the battery's BMS with the plug-in of the chosen profile and lists
    /// them (the BMS reader of the menu).
    /// </summary>
    public class BMSReadLogic : BlockingAction
    {
        public override string Name => "BMS reader";

        public override BlockingActionOutputType OutputType => BlockingActionOutputType.Registers;

        public override LogicState LogicState => LogicState.ReadBMS;

        public override object[] GetAvailableStartArguments() => BatteryDB.GetAllProfilesSupporting<IBMSPlugin>();

        protected override bool TryStart(object[] arguments)
        {
            if (!TryGetPlugin(arguments, out IBMSPlugin plugin))
                return false;

            return plugin.ReadBMS((guid, response, data) =>
            {
                if (data == null)
                {
                    Finish(MessageType.Error, "The BMS did not answer");
                    return;
                }

                foreach (var value in plugin.GetResultData(data, ReadMode.All))
                    UI?.Add(new[] { value.Key, value.Value.Value });
                Finish(MessageType.Info, null);
            });
        }
    }
}
