/*
 * Hands the whole register set to the host as serialized text, or null when none was read, tagged
 * with the GUID that ReadModeCallback supplies.
 */
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.SmartBat.Callbacks
{
    class ReadBmsDataCallback : ReadModeCallback
    {
        /// <summary>
        /// Callback must be assigned before DoCallback runs, because invoking a null delegate
        /// throws.
        /// </summary>
        public BMSPlugin.SaveBMSData Callback;

        public override void DoCallback(IBMSResponse resp, SmartBatRegSet regset)
        {
            this.Callback.Invoke(SettingsGUID, resp, regset != null ? regset.Serialize() : null);
        }

        public override string ToString()
        {
            return "All Data";
        }
    }
}
