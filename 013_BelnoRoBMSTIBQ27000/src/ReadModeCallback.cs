/*
 * Forwards a parsed register set, or null when parsing failed, to a plugin delegate together with
 * the assembly GUID. The tracking variant wraps the set's dynamic data, and the data variant sends
 * the serialized set.
 */
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.TI_BQ27000
{
     abstract class ReadModeCallback
     {
          public abstract void DoCallback(IBMSResponse resp, BQ27000RegisterSet regset);

          /// <summary>
          /// Looked up again on every access.
          /// </summary>
          public string SettingsGUID
        => Utils.GetAssemblyGuid();
     }

     class ReadBmsTrackingCallback : ReadModeCallback
     {
          public BMSPlugin.SaveBMSTrackingData Callback;
          /// <summary>
          /// A null register set gives null tracking data, so CreateDynamicData is never called on
          /// null.
          /// </summary>
          public override void DoCallback(IBMSResponse resp, BQ27000RegisterSet regset) 
               => Callback(SettingsGUID, resp, regset != null ? new BMSTrackingData(regset.CreateDynamicData()) : null);
          public override string ToString() => "Tracking";
     }

     class ReadBmsDataCallback : ReadModeCallback
     {
          public BMSPlugin.SaveBMSData Callback;
          public override void DoCallback(IBMSResponse resp, BQ27000RegisterSet regset) 
               => Callback(SettingsGUID, resp, regset?.Serialize());
          public override string ToString() => "All Data";
     }
}
