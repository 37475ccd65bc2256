/*
 * Serializable base that finds a plugin by its GUID through PluginManager. GetPlugin throws
 * PluginNotFoundException when none matches. TryGetPlugin logs that case and returns false.
 */
using BelnoRo.Core.Logging;
using System;
using System.Xml.Serialization;

namespace BelnoRo.Core.Plugins
{
    [Serializable]
    public abstract class PluginProvider<T> where T : IPlugin
    {
        /// <summary>
        /// XmlIgnore keeps the GUID out of XML serialization. Each subclass supplies it in code.
        /// </summary>
        [XmlIgnore]
        protected abstract String GUID { get; }

        public virtual T GetPlugin()
        {
            if (PluginManager.TryGetMeasurementPluginByGUID(GUID, out IDictifyableOutput plugin))
            {
                // The cast throws InvalidCastException when the plugin found is not a T.
                // TryGetPlugin does not catch that exception.
                return (T)plugin;
            }
            else
            {
                throw new PluginNotFoundException(Utils.Format("Can't find a plugin for GUID: {0}",GUID));
            }
        }

        public virtual Boolean TryGetPlugin(out T plugin)
        {
            plugin = default(T);
            try
            {
                plugin = GetPlugin();
            }
            catch (PluginNotFoundException e)
            {
                // Only the not-found case is caught and logged, so plugin stays at its default.
                Logger.Log(Source.PluginManager, e);
            }
            return plugin != null;
        }
    }
}
