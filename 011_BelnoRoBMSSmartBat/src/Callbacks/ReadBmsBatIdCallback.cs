/*
 * Builds identification data from a register set's manufacturer, device, serial, date, chemistry,
 * design, capacity-unit and cycle fields, and passes it with the assembly GUID to the host's save
 * delegate. When the register set is null, the delegate still runs with null data, so the host
 * gets the response either way.
 */
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.SmartBat.Callbacks
{
    class ReadBmsBatIdCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSIdentificationData Callback;

        public override void DoCallback(IBMSResponse resp, SmartBatRegSet regset)
        {
            if (regset != null)
            {
                // The last two constructor arguments are always passed as zero, whatever the
                // register set holds.
                BMSIdentificationData data = new BMSIdentificationData
                    (regset.ManufacturerName,
                    regset.DeviceName,
                    regset.SerialNumber,
                    regset.ManufactureDate,
                    regset.DeviceChemistry,
                    regset.DesignedVoltage,
                    regset.DesignedCapacity,
                    regset.IsmACapacity,
                    regset.CycleCount,
                    0, 0);
                this.Callback.Invoke(SettingsGUID, resp, data);
            }
            else
                this.Callback.Invoke(SettingsGUID, resp, null);
        }

        public override string ToString()
        {
            return "Battery Identification";
        }
    }
}
