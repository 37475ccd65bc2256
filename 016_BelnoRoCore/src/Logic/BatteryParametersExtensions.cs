using BelnoRo.Core.Plugins;

namespace BelnoRo.Core.Logic
{
    public static class BatteryParametersExtensions
    {
        /// <summary>
        /// The BMS plugin of the battery, not bound to any channel or slot.
        /// </summary>
        public static bool TryGetBMSInterface(this IBatteryParameters parameters, out IBMSPlugin bms)
        {
            return parameters.TryGetBMSInterface(out bms, null, null);
        }
    }
}
