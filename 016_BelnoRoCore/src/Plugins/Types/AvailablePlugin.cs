using System;

namespace BelnoRo.Core.Plugins.Types
{
    /// <summary>
    /// One plugin class found in a plugin assembly; every CreateNewInstance call builds a fresh
    /// object through the public parameterless constructor.
    /// </summary>
    public class AvailablePlugin<T> where T : IPlugin
    {
        internal AvailablePlugin(Type pluginType)
        {
            PluginType = pluginType;
        }

        public Type PluginType { get; }

        public string AssemblyPath => PluginType.Assembly.Location;

        /// <summary>
        /// The GUID of the assembly that holds the plugin class.
        /// </summary>
        public string GUID => Utils.GetAssemblyGuid(PluginType.Assembly);

        public T CreateNewInstance()
        {
            return (T)Activator.CreateInstance(PluginType);
        }
    }
}
