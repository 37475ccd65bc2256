using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.FENRETO.GUI
{
    /// <summary>
    /// Settings page of the plugin. The property grid edits the plugin's settings object itself,
    /// so GetCurrentXML already holds every edit.
    /// </summary>
    public class SettingsUI : ISettingsUI
    {
        private readonly string _nodeName;
        private readonly Settings.Settings _settings;

        public SettingsUI(string nodeName, Settings.Settings settings)
        {
            _nodeName = nodeName;
            _settings = settings;
            SelectedObject = settings;
        }

        public override void Selected()
        {
        }

        public override void UnSelected()
        {
        }

        public override void Finished()
        {
        }

        public override string NodeName => _nodeName;

        public override string GetCurrentXML() => _settings.GetXML();
    }
}
