/*
 * Defines the actions that run after a read. Each subclass turns a parsed register set into the
 * form its delegate expects, then passes it on with the assembly's GUID as the settings key.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using BelnoRo.BMS.PrilaLix.RegisterSets;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.PrilaLix
{
	abstract class ReadModeCallback
	{
		public abstract void DoCallback(PrilaLix bms, IBMSResponse resp, PrilaLixRegisterSet regset);

		public string SettingsGUID {
			get {
				return Utils.GetAssemblyGuid();
			}
		}
	}
	
	class ReadBmsTrackingCallback : ReadModeCallback
	{
		public BMSPlugin.SaveBMSTrackingData Callback;
		
		public override void DoCallback(PrilaLix bms, IBMSResponse resp, PrilaLixRegisterSet regset)
		{
			// When no register set was parsed, the callback still fires, with null tracking data,
			// so the delegate still receives the response.
			BMSTrackingData trackingData = null;
			if(regset != null) {
				var trackingRegset = new BmsTrackingRegisterSet(bms, regset);
				trackingData = new BMSTrackingData(trackingRegset.CreateDynamicData()) {
					Voltage 			= regset.PackVoltage,
					Current				= regset.PackCurrent,
					Temperature			= regset.PackTemperature,
					RemainingCapacity	= regset.RemainingCapacity
				};
			}
			Callback(this.SettingsGUID, resp, trackingData);
		}
		
		public override string ToString()
		{
			return "Tracking: " + base.ToString();
		}
	}
	
	class ReadBmsDataCallback : ReadModeCallback
	{
		public BMSPlugin.SaveBMSData Callback;
		
		public override void DoCallback(PrilaLix bms, IBMSResponse resp, PrilaLixRegisterSet regset)
		{
			// A missing register set is passed as null rather than skipped.
			Callback(this.SettingsGUID, resp, regset != null ? regset.Serialize() : null);
		}
		
		public override string ToString()
		{
			return "All Data";
		}
	}
}
