using System.Globalization;
using System.Resources;

namespace BelnoRo.BMS.FENRETO
{
    /// <summary>
    /// The localized texts of the plugin, from the embedded BelnoRo.BMS.FENRETO.Resource (which
    /// also holds the keys of the settings' Localized attributes).
    /// </summary>
    internal class Resource
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("BelnoRo.BMS.FENRETO.Resource", typeof(Resource).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string nodeName => ResourceManager.GetString("nodeName", Culture);

        internal static string Date => ResourceManager.GetString("Date", Culture);

        internal static string Event => ResourceManager.GetString("Event", Culture);

        internal static string ExtraInfo => ResourceManager.GetString("ExtraInfo", Culture);
    }
}
