namespace BelnoRo.Logic.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx: the default profile pictures and two
    /// messages of the battery parameters.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("BelnoRo.Logic.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap DefaultBatteryImage => (Bitmap)ResourceManager.GetObject(nameof(DefaultBatteryImage), Culture);

        internal static Bitmap DefaultChargerImage => (Bitmap)ResourceManager.GetObject(nameof(DefaultChargerImage), Culture);

        internal static string The_battery_profile_can_t_be_s => ResourceManager.GetString(nameof(The_battery_profile_can_t_be_s), Culture);

        internal static string The_minimum_voltage_0_0_00_V_i => ResourceManager.GetString(nameof(The_minimum_voltage_0_0_00_V_i), Culture);
    }
}
