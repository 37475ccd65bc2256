/*
 * Adapts the result of a register read to the save delegates a BMS plugin supplies. Each subclass
 * fixes the ReadMode it serves in its constructor. Its DoCallback turns the read register set into
 * that delegate's payload, passing null when the set has the wrong type, and invokes it with the
 * assembly GUID as the settings key. StartTime and StopTime are set by outside code and only feed
 * the duration that ToString shows.
 */
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using static BelnoRo.Core.Plugins.BMSPlugin;
using System;
using IRegisterSet = BelnoRo.BMS.EvvaVex.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.EvvaVex
{
    abstract class ReadModeCallback
    {
        /// <summary>
        /// Only the event log callback uses result; the other subclasses take everything from
        /// regset.
        /// </summary>
        public abstract void DoCallback(IRegisterSet regset, IBMSResponse resp, ResultInformation result);

        public string SettingsGUID => Utils.GetAssemblyGuid();

		public DateTime StartTime { get; set; }
		public DateTime StopTime { get; set; }
		public ReadMode ReadMode { get; }
		protected ReadModeCallback(ReadMode readMode)
		{
			ReadMode = readMode;
		}

		public override string ToString()
		{
			// The span is StopTime minus StartTime, so it is zero when neither was set and
			// negative when only StartTime was.
			return $"Colletion of data took: {StopTime - StartTime}";
		}
	}

	class ReadBmsBatIdCallback : ReadModeCallback
	{
		public SaveBMSIdentificationData Callback;
		public ReadBmsBatIdCallback(SaveBMSIdentificationData callback)
			: base(ReadMode.BatteryIdentification)
		{
			Callback = callback;
		}

		public override void DoCallback(IRegisterSet regset, IBMSResponse resp, ResultInformation result)
		{
			// Anything other than a BmsRegisterSet, including null, is reported as a null payload.
			if (regset is BmsRegisterSet bmsrs)
			{
				var val = new BMSIdentificationData(
					bmsrs.ManufacturerName,
					bmsrs.DeviceName,
					bmsrs.SerialNumber,
					bmsrs.ManufactureDate,
					bmsrs.DeviceChemistry,
					bmsrs.DesignVoltage,
					bmsrs.DesignCapacity,
					bmsrs.BatteryMode.CapacityMode,
					bmsrs.CycleCount,
					0,
					0
					);
				Callback.Invoke(SettingsGUID, resp, val);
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
		public SaveBMSTrackingData Callback;

		public ReadBmsTrackingCallback(SaveBMSTrackingData callback)
			: base(ReadMode.Tracking)
		{
			Callback = callback;
		}

		public override void DoCallback(IRegisterSet regset, IBMSResponse resp, ResultInformation result)
		{
			// The cast result is kept in RegisterSet, so the property becomes null after a call
			// with any other kind of set.
			RegisterSet = regset as BmsTrackingRegisterSet;
			if (RegisterSet != null)
			{
				// The capacity mode is read from the device that owns the RemainingCapacity
				// register, which must be an EvvaVex; any other parent makes the cast throw.
				var dat = new BMSTrackingData(
						RegisterSet.CreateDynamicData())
				{
					Voltage = RegisterSet.Voltage,
					Current = RegisterSet.Current,
					
					Capacity = ((EvvaVex)RegisterSet.RemainingCapacity.Parent).Mode.CapacityMode,
					RemainingCapacity = RegisterSet.RemainingCapacity,
					Temperature = RegisterSet.Temperature
				};

				Callback.Invoke(SettingsGUID, resp, dat);
			}
			else
				Callback.Invoke(SettingsGUID, resp, null);
		}

		internal BmsTrackingRegisterSet RegisterSet { get; private set; }

		public override string ToString()
		{
			return "Tracking: " + base.ToString();
		}
	}
	class ReadBmsDataCallback : ReadModeCallback
	{
		public SaveBMSData Callback;
		public ReadBmsDataCallback(SaveBMSData callback)
			: base(ReadMode.All)
		{
			Callback = callback;
		}

		public override void DoCallback(IRegisterSet regset, IBMSResponse resp, ResultInformation result)
		{
			if (regset != null)
			{
				// The whole set, including nested and custom sets, is sent as the text produced by
				// Exporter.
				var ser = Exporter.Serialize(regset);
				Callback.Invoke(SettingsGUID, resp, ser);
			}
			else
				Callback.Invoke(SettingsGUID, resp, null);
		}
		public override string ToString()
		{
			return "All Data: " + base.ToString();
		}
	}
	class ReadBmsEventLogCallback : ReadModeCallback
	{
		public SaveBMSEventLog Callback { get; }

		public ReadBmsEventLogCallback(SaveBMSEventLog callback)
			: base(ReadMode.ReadCompleteLog)
		{

			Callback = callback;

		}

		public override void DoCallback(IRegisterSet regset, IBMSResponse resp, ResultInformation result)
		{
			// No register data is passed, only the read result; a null delegate is skipped here,
			// unlike in the other subclasses.
			Callback?.Invoke(SettingsGUID, resp, null, result);
		}

		public override string ToString()
		{
			return "Event log: " + base.ToString();
		}
	}

}
