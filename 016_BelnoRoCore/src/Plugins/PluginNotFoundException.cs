using System;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// No loaded plugin answers to the requested GUID or kind.
    /// </summary>
    public class PluginNotFoundException : Exception
    {
        public PluginNotFoundException(string message) : base(message)
        {
        }
    }
}
