/*
 * Publishes BMS tracking-register readings as dynamic data series. The constructor registers one
 * description per DynamicIdentifier, and each one gets its enum value as its ID. A GetDynamicData
 * request stores the caller's callback and starts a tracking-register read. When the read returns,
 * the result goes first to the tracking-data handler and then to the stored callback as an
 * IDynamicData array, or as an empty array when no data came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO
{
  /// <summary>
  /// Derived plugins must still provide the BMS reading itself through _ReadBMS_TrackingRegs.
  /// </summary>
  public abstract class BmsDynamicDataProvider : BMSPlugin, IDynamicDataProvider
  {
    public enum DynamicIdentifier
    {
      Voltage,
      Current,
      Temperature,
      Remaining,
      AbsStateOfCharge,
      CellMinOcVoltage,
      CellMaxOcVoltage,
      CellMinVoltage,
      CellMaxVoltage,
      CellMinDischargeCapacity,
      CellMaxDischargeCapacity,
    }

    private readonly AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> _dynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();
    private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

    protected BmsDynamicDataProvider(string name, string guid, string description, string author, string version, string[] supportedChips)
      : base(name, guid, description, author, version, supportedChips)
    {
      // Building the descriptions here means DataDescription is already complete once construction
      // finishes.
      CreateDynamicDataDescription();
    }

    public IDynamicDataDescription[] DataDescription
    {
      // A new array is built on each call, so callers cannot change the internal dictionary
      // through it.
      get { return _dynamicDataDescriptions.Values.ToArray(); }
    }

    public DataSource DataSource
    {
      get { return DataSource.BMS; }
    }

    void CreateDynamicDataDescription()
    {
      Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
      Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
      Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");

      Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
      Add(DynamicIdentifier.AbsStateOfCharge, DynamicDataTypes.Percentage, "BMS |SOC|");

      Add(DynamicIdentifier.CellMinOcVoltage, DynamicDataTypes.Voltage, "BMS Min Cell (OC)");
      Add(DynamicIdentifier.CellMaxOcVoltage, DynamicDataTypes.Voltage, "BMS Max Cell (OC)");

      Add(DynamicIdentifier.CellMinVoltage, DynamicDataTypes.Voltage, "BMS Min Cell");
      Add(DynamicIdentifier.CellMaxVoltage, DynamicDataTypes.Voltage, "BMS Max Cell");

      // This uses the same Y name as CellMinVoltage; the two differ by data type (Capacity against
      // Voltage) and by ID.
      Add(DynamicIdentifier.CellMinDischargeCapacity, DynamicDataTypes.Capacity, "BMS Min Cell");
      Add(DynamicIdentifier.CellMaxDischargeCapacity, DynamicDataTypes.Capacity, "BMS Max Cell");
    }

    void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
    {
      // The provider supplies only Y values; the application must stamp the X axis, e.g. elapsed
      // time. The ID is the identifier, which the tracking registers give as their DynamicDataID.
      DynamicDataDescription data = new DynamicDataDescription(type, yName) { XMustBeSetByApplication = true, ID = (int)identifier };
      // Dictionary.Add throws on a duplicate key, so each identifier may be registered only once.
      _dynamicDataDescriptions.Add(identifier, data);
    }

    protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
    {
      // The callback is stored before the read starts, so it is already in place even if the read
      // completes at once.
      _dynamicDataCallback.Set(callback);

      return _ReadBMS_TrackingRegs(CallbackDynamicBmsTrackingData);
    }

    void CallbackDynamicBmsTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
    {
      // This runs before the callback and before Release, under this assembly's guid, so the
      // handler sees the data while it is still held.
      DoBmsTrackingDataReceived(Core.Utils.GetAssemblyGuid(), resp, pluginData);

      if (pluginData != null)
      {
        // ToArray copies the items before Release; if Data is null, the callback receives null
        // rather than an empty array.
        _dynamicDataCallback.InvokeAndClear(this, resp, pluginData.Data?.ToArray());
        pluginData.Release();
      }
      else _dynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[0]);
    }

    bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
    {
      // Routes the explicit interface call to the base class's GetDynamicData.
      return base.GetDynamicData(fromInterface, callback);
    }
  }
}
