/*
 * Forwards each BMS read result to the _callback delegate with SettingsGUID, the response and the
 * register set serialized to a string.
 */
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using static BelnoRo.Core.Plugins.BMSPlugin;

namespace BelnoRo.BMS.CANBus_Bat
{
    //Reads all available data visible to this software
    class ReadBmsDataCallback : ReadModeCallback
    {
        public SaveBMSData _callback;

        public override void DoCallback(IBMSResponse resp, CanBat_RegSet regset)
        {
            // A missing register set is passed on as null rather than serialized.
            _callback(SettingsGUID, resp, regset == null ? null : regset.Serialize());
        }

        public override string ToString()
        {
            return "All Data";
        }
    }
}
