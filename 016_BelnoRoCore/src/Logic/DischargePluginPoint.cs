using BelnoRo.Core.Plugins;
using System;
using System.Xml.Serialization;

namespace BelnoRo.Core.Logic
{
    /// <summary>
    /// One discharge step of a measurement profile, stored as the measurement plugin's GUID and its
    /// settings XML; every GetPlugin call builds a new plugin instance with these settings.
    /// </summary>
    [Serializable]
    public class DischargePluginPoint : PluginProvider<IMeasurementPlugin>
    {
        private bool _described;
        private string _duration;
        private string _displayAction;
        private bool _advancedPlugin;
        private bool _validateParameters;

        public DischargePluginPoint()
        {
        }

        public DischargePluginPoint(IMeasurementPlugin plugin)
        {
            Update(plugin);
        }

        public string PluginGuid { get; set; }

        public string PluginSettings { get; set; }

        protected override string GUID => PluginGuid;

        /// <summary>
        /// The end condition of the step, as the plugin describes it.
        /// </summary>
        [XmlIgnore]
        public string Duration => Describe()._duration;

        /// <summary>
        /// What the step does, as the plugin describes it.
        /// </summary>
        [XmlIgnore]
        public string DisplayAction => Describe()._displayAction;

        /// <summary>
        /// The step is a single measurement plugin, which needs the battery connected throughout.
        /// </summary>
        [XmlIgnore]
        public bool AdvancedPlugin => Describe()._advancedPlugin;

        [XmlIgnore]
        public bool ValidateParameters => Describe()._validateParameters;

        /// <summary>
        /// Stores the plugin's current settings as this step.
        /// </summary>
        public void Update(IMeasurementPlugin plugin)
        {
            PluginGuid = plugin.SettingsGUID;
            PluginSettings = plugin.GetSettingsXML();
            Describe(plugin);
        }

        public override IMeasurementPlugin GetPlugin()
        {
            var plugin = base.GetPlugin();
            plugin.ParseSettingsXML(PluginSettings);
            return plugin;
        }

        /// <summary>
        /// The plugin of this step with its discharge profile worked out for the battery.
        /// </summary>
        public IMeasurementPlugin GetPlugin(IBatteryParameters battery)
        {
            var plugin = GetPlugin();
            (plugin as ISingleMeasurementPlugin)?.CalculateDischargeParameters(battery);
            return plugin;
        }

        private DischargePluginPoint Describe()
        {
            if (!_described && TryGetPlugin(out var plugin))
                Describe(plugin);
            return this;
        }

        private void Describe(IMeasurementPlugin plugin)
        {
            _duration = plugin.GetEndConditionDescription();
            _displayAction = plugin.GetMeasurementDescription();
            _advancedPlugin = plugin is ISingleMeasurementPlugin;
            _validateParameters = (plugin as ISingleMeasurementPlugin)?.ValidateParameters ?? false;
            _described = true;
        }

        public override bool Equals(object obj)
        {
            return obj is DischargePluginPoint other && PluginGuid == other.PluginGuid && PluginSettings == other.PluginSettings;
        }

        public override int GetHashCode() => (PluginGuid ?? string.Empty).GetHashCode();
    }
}
