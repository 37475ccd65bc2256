/*
 * Base of the read callbacks, which turn a register set into host data tagged with this assembly's
 * GUID.
 */
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.SmartBat.Callbacks
{
    abstract class ReadModeCallback
    {
        public string SettingsGUID { get { return BelnoRo.Core.Utils.GetAssemblyGuid(); } }

        public abstract void DoCallback(IBMSResponse resp, SmartBatRegSet regset);

    }
}
