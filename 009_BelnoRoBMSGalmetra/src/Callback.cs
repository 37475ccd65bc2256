/*
 * Turns a parsed Galmetra register set into the form a host delegate takes: one callback builds
 * identification data, and the other passes the register set as serialized text. Both pass the
 * response on unchanged, with the assembly GUID as the settings key. The Callback field must be
 * assigned before DoCallback runs.
 */
using System;
using BelnoRo.BMS.Galmetra.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using static BelnoRo.Core.Plugins.BMSPlugin;
using static BelnoRo.Core.Utils;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.Galmetra
{
    abstract class ReadModeCallback
    {
        public string SettingsGUID
        {
            get
            {
                return Core.Utils.GetAssemblyGuid();
            }
        }

        public abstract void DoCallback(IBMSResponse resp, GalmetraRegisterSet regset);
    }
    internal class ReadBmsBatIdCallback : ReadModeCallback
    {
        public SaveBMSIdentificationData Callback;
        public override void DoCallback(IBMSResponse resp, GalmetraRegisterSet regset)
        {
            var setCurrent = regset;
            if (setCurrent != null)
            {
                // Only the device name, serial number and cycle count come from the register set.
                // SerialNumber is 0 when SNR is not a whole number up to 65535.
                var idata = new BMSIdentificationData("Galmetra",
                            setCurrent.DeviceName,
                            setCurrent.SerialNumber,
                            DateTime.MinValue,
                            string.Empty,
                            0, 0,
                            true, setCurrent.CycleCount,
                            0, 0);

                this.Callback(SettingsGUID, resp, idata);
            }
            else
            {
                // A null register set still calls back, passing default identification data.
                this.Callback(SettingsGUID, resp, default(BMSIdentificationData));
            }
        }
        public override string ToString()
        {
            return $"Battery Identification: {base.ToString()}";
        }
    }
    internal class ReadBmsDataCallback : ReadModeCallback
    {
        public SaveBMSData Callback;
        public override void DoCallback(IBMSResponse resp, GalmetraRegisterSet regset)
        {
            // The type pattern fails on null, so a null register set sends a null payload.
            this.Callback.Invoke(SettingsGUID, 
                resp, (regset is GalmetraRegisterSet ldata ? ldata.Serialize() : null));
        }

        public override string ToString()
        {
            return "All Data";
        }
    }
}
