/*
 * Builds tracking data from a register set and invokes the host's save delegate with it and the
 * assembly GUID. When the register set is null, the delegate still runs with null data, so the
 * host gets the response either way.
 */
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.SmartBat.Callbacks
{
    /// <summary>
    /// Passes the tracked values, with the dynamic values built by CreateDynamicData, to the host as
    /// tracking data.
    /// </summary>
    class ReadBmsTrackingCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSTrackingData Callback;

        public override void DoCallback(IBMSResponse resp, SmartBatRegSet regset)
        {
            if (regset != null)
            {
                // The constructor receives the dynamic values first. The object initializer then
                // sets voltage, current, temperature and remaining capacity, so these four fields
                // are filled after construction.
                BMSTrackingData data = new BMSTrackingData(regset.CreateDynamicData())
                {
                    Voltage = regset.Voltage,
                    Current = regset.Current,
                    Temperature = regset.Temperature,
                    RemainingCapacity = regset.RemainingCapacity
                };
                this.Callback.Invoke(SettingsGUID, resp, data);
            }
            else
                this.Callback.Invoke(SettingsGUID, resp, null);
        }

        public override string ToString()
        {
            return "Tracking";
        }
    }
}
