/*
 * Exposes a BMS plugin's tracking readout as dynamic data. The constructor registers five
 * descriptions keyed by DynamicIdentifier, and a dynamic-data request stores the caller's callback
 * in an atomic slot before it starts a tracking-register read. When that read completes, the
 * result is first passed on as ordinary tracking data and then handed to the stored callback,
 * which is cleared as it is invoked. A request must therefore set its callback before the read it
 * waits on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using BelnoRo.Core;

namespace BelnoRo.BMS.EvvaVex
{
	public abstract class BmsDynamicDataProvider : BMSPlugin, IDynamicDataProvider
	{
		public enum DynamicIdentifier
		{
			Voltage,
			Current,
			Temperature,
			Remaining,
			StateOfCharge
		}

		/// <summary>
		/// Holds at most one pending caller callback, which InvokeAndClear calls and empties in a
		/// single step.
		/// </summary>
		private readonly AtomicAction<IDynamicDataProvider, IBMSResponse?, IDynamicData[]?> DynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse?, IDynamicData[]?>();

		private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

		protected BmsDynamicDataProvider(string name, string guid, string description, string author, string version, string[]? supportedChips) :
			base(name, guid, description, author, version, supportedChips)
		{
			CreateDynamicDataDescription();
		}

		public IDynamicDataDescription[] DataDescription
		{
			get
			{
				IDynamicDataDescription[] result = _dynamicDataDescriptions.Values.ToArray();
				return result;
			}
		}

		public DataSource DataSource => DataSource.BMS;

		private void CreateDynamicDataDescription()
		{
			Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
			Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
			Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");
		Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
		Add(DynamicIdentifier.StateOfCharge, DynamicDataTypes.Percentage, "BMS SoC");
		}
		
		private void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
		{
			// The ID is the enum ordinal, so StateOfCharge gives 4, and the X value is left for
			// the application to fill in.
			DynamicDataDescription description = new DynamicDataDescription(type, yName) { ID = (int)identifier, XMustBeSetByApplication = true };
			_dynamicDataDescriptions.Add(identifier, description);
		}

		protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse?, IDynamicData[]?> callback)
		{
			DynamicDataCallback.Set(callback);
			return _ReadBMS_TrackingRegs(CallbackDynamicBmsTrackingData);
		}

		private void CallbackDynamicBmsTrackingData(string pluginGuid, IBMSResponse? resp, BMSTrackingData? pluginData)
		{
			DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);
			if (DynamicDataCallback == null) return;
			// Without tracking data the caller still gets a reply, with an empty array instead of
			// null.
			if (pluginData != null)
			{
				DynamicDataCallback.InvokeAndClear(this, resp, pluginData.Data?.ToArray());
				// Release is called only after the data has been copied into the array passed to
				// the callback.
				pluginData.Release();
			}
			else
				DynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[0]);
		}
	}
}
