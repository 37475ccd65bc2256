using System.Collections.Generic;
using BelnoRo.Core.Data.DataBase;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Plugin measurement result stored as the plugin GUID plus serialized data.
    /// </summary>
    public interface IMeasurementData : IPoolable, IDatabaseObject<IMeasurementData>
    {
        ulong TimeMS { get; }
        
        /// <summary>
        /// Database key of plugin. Read via Guid property.
        /// </summary>
        string PluginGuid { get; }

        /// <summary>
        /// Databse string values of plugin data.
        /// </summary>
        string PluginData { get; }

        /// <summary>
        /// Turns the stored plugin data into named values for display; the cache is passed in so
        /// repeated calls can share lookups.
        /// </summary>
        IDictionary<string, ValidatableValue> Dictify(
            ILogger logger,
            ISettingsHandler settings,
            ReadMode displayMode,
            DictifyCache cache);

        string PluginName { get; }

        bool IsBatteryIdentificationProvider { get; }
    }
}
