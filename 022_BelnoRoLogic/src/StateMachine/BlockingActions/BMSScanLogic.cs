using BelnoRo.Core;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic.StateMachine.BlockingActions
{
    /// <summary>
    /// Asks the battery's BMS for its identification with every BMS plug-in in turn and logs which
    /// one answers (the BMS scanner of the menu).
    /// </summary>
    public class BMSScanLogic : BlockingAction
    {
        private IBMSPlugin[] _plugins;
        private int _next;
        private int _found;

        public override string Name => "BMS scanner";

        public override LogicState LogicState => LogicState.ReadBMS;

        protected override bool TryStart(object[] arguments)
        {
            _plugins = PluginManager.GetBMSPlugins(Settings.Current.GetNewSettingsHandler());
            _next = 0;
            _found = 0;
            ScanNext();
            return true;
        }

        private void ScanNext()
        {
            while (!HasFinished() && _next < _plugins.Length)
            {
                var plugin = _plugins[_next++];
                UI?.LogLine("Scanning with " + plugin);
                // Reset binds the plug-in to the slot's channel; its result only tells whether the
                // reset goes on asynchronously (most plug-ins clear their state at once and return
                // false), so the read follows either way, as after the slot's own resets.
                plugin.Reset(Slot.BMSChannel, Slot);
                if (plugin.ReadBMS_BatIdRegs((guid, response, data) => Identified(plugin, data)))
                    return;
                UI?.LogLine("  no answer");
            }

            if (!HasFinished())
                Finish(_found > 0 ? MessageType.Info : MessageType.Warning, _found > 0 ? "Scan finished" : "No BMS answered the scan");
        }

        private void Identified(IBMSPlugin plugin, BMSIdentificationData data)
        {
            if (data == null)
            {
                UI?.LogLine("  no answer");
            }
            else
            {
                _found++;
                UI?.LogLine($"  found {data.ManufacturerName} {data.DeviceName} (serial {data.SerialNumber}, chemistry {data.DeviceChemistry}, {data.DesignVoltage} V, {data.DesignCapacity} {(data.IsmACapacity ? "Ah" : "Wh")}, {data.CycleCount} cycles)");
            }

            ScanNext();
        }
    }
}
