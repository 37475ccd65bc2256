using System;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Data;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.Core.Logging;
using IRegisterSet = BelnoRo.BMS.FENRETO.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.FENRETO
{
    /// <summary>
    /// Base for the per-mode result handlers; subclasses map a finished register set onto the host
    /// delegate for their ReadMode.
    /// </summary>
    abstract class ReadModeCallback
    {
        public string SettingsGUID => Utils.GetAssemblyGuid();

        public DateTime StartTime { get; set; }

        public DateTime StopTime { get; set; }

        public ReadMode ReadMode { get; }

        public abstract void DoCallback(IBMSResponse resp, IRegisterSet regset, ResultInformation result);

        protected ReadModeCallback(ReadMode readMode)
        {
            ReadMode = readMode;
        }

        /// <summary>
        /// StopTime minus StartTime gives a TimeSpan, so a start at 10:00:00 and stop at 10:00:12
        /// prints 00:00:12.
        /// </summary>
        public override string ToString()
        {
            return $"Colletion of data took: {StopTime - StartTime}";
        }
    }

    class ReadBmsBatIdCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSIdentificationData Callback;
        public ReadBmsBatIdCallback(BMSPlugin.SaveBMSIdentificationData callback) : base(ReadMode.All)
        {
            Callback = callback;
        }

        public override void DoCallback(IBMSResponse resp, IRegisterSet regset, ResultInformation result)
        {
            // Any other register type, including null, reports null data to the host instead of
            // throwing.
            if (regset is BmsIdentificationRegisterSet data)
            {
                BMSIdentificationData bid = new BMSIdentificationData(
                    data.ManufacturerName, data.DeviceName, data.SerialNumber, data.ManufactureDate,
                    data.DeviceChemistry, data.DesignVoltage, data.DesignCapacity, data.BatteryMode.CapacityMode,
                    data.CycleCount, data.VendorID, data.ProductID);

                Callback(SettingsGUID, resp, bid);
            }
            else
            {
                Callback(SettingsGUID, resp, null);
            }
        }

        public override string ToString()
        {
            return $"Battery Identification: " + base.ToString();
        }
    }

    class ReadBmsTrackingCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSTrackingData Callback;

        /// <summary>
        /// Kept after the callback so the last tracking set stays reachable; it is null when the
        /// set was not a ShortTrackingRegisterSet.
        /// </summary>
        internal ShortTrackingRegisterSet RegisterSet { get; private set; }

        public ReadBmsTrackingCallback() : base(ReadMode.Tracking)
        {
        }

        public override void DoCallback(IBMSResponse resp, IRegisterSet regset, ResultInformation result)
        {
            // A wrong type or null set yields a null tracking payload rather than an exception.
            RegisterSet = regset as ShortTrackingRegisterSet;
            
            // Callback has no constructor argument, so it must be assigned before DoCallback runs
            // or this call throws.
            Callback(SettingsGUID, resp, RegisterSet?.CreateTrackingData());
        }

        public override string ToString()
        {
            return $"Tracking: " + base.ToString();
        }
    }

    class ReadBmsDataCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSData Callback;

        public ReadBmsDataCallback(BMSPlugin.SaveBMSData callback) : base(ReadMode.All)
        {
            Callback = callback;
        }

        public override string ToString()
        {
            return $"All Data: " + base.ToString();
        }

        /// <summary>
        /// Only this mode serializes the whole register set; a null set sends null to the host.
        /// </summary>
        public override void DoCallback(IBMSResponse resp, IRegisterSet regset, ResultInformation result)
        {
            if (regset != null)
            {
                var dataString = Exporter.Serialize(regset);
                Callback(SettingsGUID, resp, dataString);
            }
            else
            {
                Callback(SettingsGUID, resp, null);
            }
        }
    }

    class ReadBmsEventLogCallback : ReadModeCallback
    {
        public BMSPlugin.SaveBMSEventLog Callback;

        byte[] Data { get; set; }

        internal int LogVersion;

        public ReadBmsEventLogCallback(BMSPlugin.SaveBMSEventLog callback) : base(ReadMode.ReadCompleteLog)
        {
            Callback = callback;
        }

        public override void DoCallback(IBMSResponse resp, IRegisterSet regset, ResultInformation result)
        {
            var BMSEventLog = regset as LogParserRegisterSet;
            // Data is never assigned in the shown code, so GetLogLines receives its current value;
            // a non-log set produces an event log object wrapping null lines.
            Callback(SettingsGUID, resp, new BMSEventLogData(BMSEventLog?.GetLogLines(Data)?.ToList()), result);
        }

        public override string ToString()
        {
            return "Event log: " + base.ToString();
        }
    }
}
