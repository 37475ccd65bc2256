using BelnoRo.Core.Measurements;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// The callbacks a measurement step gets from the host: one stores the step's serialized data
    /// under the plugin GUID, the other writes a line to the slot's message log.
    /// </summary>
    public static class MeasurementPlugin
    {
        public delegate void SaveMeaurementData(string pluginGuid, string pluginData);

        public delegate void LogLine(MessageType type, string message);
    }
}
