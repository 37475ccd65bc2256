using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Core.Data.Dynamics
{
    /// <summary>
    /// Defines the base interface with which the data may be retrieved.
    /// </summary>
    public interface IDynamicDataSource
    {
        /// <summary>
        /// Value shown with the dynamic data that has this ID.
        /// </summary>
        int DynamicDataID { get; }
        double DynamicDataValue { get; }
    }

    public interface IDynamicDataSource<T> : IDynamicDataSource
    {
        /// <summary>
        /// Write-only property that selects which value the source reports.
        /// </summary>
        T Identifier { set; }
    }
}
