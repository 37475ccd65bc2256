/*
 * Adapters that turn a finished register walk into the result the plugin base expects. Each
 * subclass holds one caller delegate. DoCallback gets the bus response and the filled register
 * set, or null after a failed walk, and either builds the result or passes null on. The result is
 * an identification record, tracking data or serialized text, depending on the subclass. Each
 * delegate call carries this assembly's GUID, and the plugin sets the start and stop times that
 * ToString shows.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using BelnoRo.BMS.Briletec.RegisterSets;
using IRegisterSet = BelnoRo.BMS.Briletec.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.Briletec
{
    abstract class ReadModeCallback
    {
        public string SettingsGUID => Utils.GetAssemblyGuid();

        public DateTime StartTime { get; set; }
        public DateTime StopTime { get; set; }

        public abstract void DoCallback(IBMSResponse resp, IRegisterSet regset);

        public override string ToString()
        {
            // Shows the TimeSpan between the two stamps, which is meaningful only after StopTime
            // has been set on completion.
            return $"Colletion of data took: {StopTime - StartTime}";
        }
    }

    class ReadBmsBatIdCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSIdentificationData Callback;

        public override void DoCallback(IBMSResponse resp, IRegisterSet regset)
        {
            // Only a BmsRegisterSet produces data; a null set or any other set type reports null.
            var bms = regset as BmsRegisterSet;
            if (bms != null)
            {
                // Values the register set does not supply are passed as the constants null, 0 and
                // true.
                var data = new BMSIdentificationData(bms.ManufacturerName, bms.DeviceName, bms.SerialNumber, bms.ManufactureDate, null, bms.DesignVoltage, bms.DesignCapacity, true, bms.CycleCount, 0, 0);
                Callback.Invoke(SettingsGUID, resp, data);
            }
            else
                Callback.Invoke(SettingsGUID, resp, null);
        }
        public override string ToString()
        {
            return "Battery Identification: " + base.ToString();
        }
    }

    class ReadBmsTrackingCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSTrackingData Callback;

        public override void DoCallback(IBMSResponse resp, IRegisterSet regset)
        {
            var tracking = regset as BmsTrackingRegisterSet;
            if (tracking != null)
            {
                // The tracking set builds its own dynamic data values, which are wrapped for the
                // callback.
                var data = new BMSTrackingData(tracking.CreateDynamicData());
                Callback.Invoke(SettingsGUID, resp, data);
            }
            else
                Callback.Invoke(SettingsGUID, resp, null);
        }
        public override string ToString()
        {
            return "Tracking: " + base.ToString();
        }
    }

    class ReadBmsDataCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSData Callback;

        public override void DoCallback(IBMSResponse resp, IRegisterSet regset)
        {
            if (regset != null)
            {
                // Any non-null set is serialized through Exporter, whatever its concrete type.
                var serValue = Exporter.Serialize(regset);
                Callback.Invoke(base.SettingsGUID, resp, serValue);
            }
            else
                Callback.Invoke(base.SettingsGUID, resp, null);
        }
        public override string ToString()
        {
            return "All Data: " + base.ToString();
        }
    }
}
