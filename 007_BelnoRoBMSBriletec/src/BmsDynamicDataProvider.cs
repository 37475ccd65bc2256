/*
 * Exposes a BMS plugin's tracking readout as dynamic data series. The constructor registers five
 * descriptions: voltage, current, temperature, remaining capacity and state of charge. Each is
 * keyed by an enum value, and that value's integer becomes the description ID. A dynamic-data
 * request stores the caller's callback in an atomic holder, then starts a tracking-register read.
 * When the read reports back, the tracking data first goes through the plugin's tracking-data
 * path, is then handed to the stored callback as an array, and the holder is emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec
{
    public abstract class BmsDynamicDataProvider : BMSPlugin, IDynamicDataProvider
    {
        /// <summary>
        /// Holds the one consumer callback that is pending between the request in _GetDynamicData
        /// and the completion of the tracking read; it is set per request and invoked and cleared
        /// on completion.
        /// </summary>
        private readonly AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> DynamicDataCallback =
        new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();

        protected BmsDynamicDataProvider(string name, string guid, string description, string author, string version, string[] supportedChips)
            : base(name, guid, description, author, version, supportedChips)
        {
            // The descriptions are built in the constructor, so DataDescription and Create have
            // their entries before any read can start.
            CreateDynamicDataDescription();
        }

        public enum DynamicIdentifier
        {
            Voltage,
            Current,
            Temperature,
            Remaining,
            StateOfCharge
        }

        /// <summary>
        /// Keyed by identifier so Create can find the description for a value; Dictionary.Add
        /// throws on a duplicate key, so each identifier can be registered only once.
        /// </summary>
        private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions =
            new Dictionary<DynamicIdentifier, DynamicDataDescription>();

        public IDynamicDataDescription[] DataDescription
        {
            get
            {
                // ToArray builds a new array on each call, so callers cannot change the registry
                // through the result.
                return _dynamicDataDescriptions.Values.ToArray();
            }
        }

        /// <summary>
        /// The new modifier hides the inherited member, so the value a caller sees depends on the
        /// static type used to reach it.
        /// </summary>
        public new DataSource DataSource => DataSource.BMS;

        private void CreateDynamicDataDescription()
        {
            Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
            Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
            Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");
            Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
            Add(DynamicIdentifier.StateOfCharge, DynamicDataTypes.Percentage, "BMS SoC");
        }

        /// <summary>
        /// The enum's integer value becomes the ID, e.g. StateOfCharge gives ID 4; the X value is
        /// left for the application to set.
        /// </summary>
        private void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
        {
            var desc = new DynamicDataDescription(type, yName)
            {
                ID = (int)identifier,
                XMustBeSetByApplication = true
            };
            _dynamicDataDescriptions.Add(identifier, desc);
        }
        protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            // The callback is stored before the read is started, so the completion handler finds
            // it whenever it runs.
            DynamicDataCallback.Set(callback);
            return _ReadBMS_TrackingRegs(CallbackDynamicBmsTrackingData);
        }

        private void CallbackDynamicBmsTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
        {
            // Forwards the tracking data to the plugin's own tracking path before the consumer
            // sees it, tagged with this assembly's GUID rather than pluginGuid.
            DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);
            if (DynamicDataCallback == null)
                return;
            // A null payload still completes the request, with an empty array, so the consumer is
            // answered even when the read produced nothing.
            if (pluginData != null)
            {
                // The data is copied into a new array before Release is called on the payload.
                DynamicDataCallback.InvokeAndClear(this, resp, pluginData.Data.ToArray());
                pluginData.Release();
            }
            else
                DynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[0]);
        }

        private IDynamicData Create(DynamicIdentifier identifier, double yValue)
        {
            // Throws KeyNotFoundException for an unregistered identifier; the constructor
            // registers all five enum values.
            return DynamicData.CreateFromOrigin(_dynamicDataDescriptions[identifier], yValue);
        }

        bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            // Interface calls are routed through the base class's public GetDynamicData rather
            // than straight to _GetDynamicData.
            return base.GetDynamicData(fromInterface, callback);
        }
    }
}
