/*
 * Supplies dynamic data for a given interface object through a callback, and exposes the
 * descriptions and the source of that data.
 */
using System;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Core.Data.Dynamics
{
    public interface IDynamicDataProvider
    {
        bool GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback);
        IDynamicDataDescription[] DataDescription { get; }
        DataSource DataSource { get; }
    }
}
