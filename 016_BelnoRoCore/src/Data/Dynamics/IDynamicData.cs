using BelnoRo.Core.Data.DataBase;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Core.Data.Dynamics
{
    /// <summary>
    /// Defines a dynamic data source which is capable of describing one value
    /// that should be drawn into a dynamic line-based chart.
    /// </summary>
    public interface IDynamicData : IPoolable, IDatabaseObject<IDynamicData>
    {
        /// <summary>
        /// The scaled X and Y values are shown, the raw values are set, and the database values are
        /// ulong encodings.
        /// </summary>
        double XValue { get; }
        double YValue { get; }
        double RawXValue { get; set; }
        double RawYValue { get; set; }
        ulong DatabaseXValue { get; }
        ulong DatabaseYValue { get; }
        int DescriptionID { get; }

        /// <summary>
        /// Null if none have yet been generated.
        /// </summary>
        IDynamicDataDescription Description { get; }

        /// <summary>
        /// Links the sample to its description, which supplies the multipliers and types.
        /// </summary>
        void ApplyDescription(IDynamicDataDescription description);
    }
}
