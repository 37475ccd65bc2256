using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.Briletec
{
    /// <summary>
    /// Settings page of the plugin. The property grid edits the plugin's settings object itself,
    /// so GetCurrentXML holds the edits made so far.
    /// </summary>
    public class SettingsUI : ISettingsUI
    {
        private readonly string _nodeName;
        private readonly Briletec_Settings _settings;

        public SettingsUI(string nodeName, Briletec_Settings settings)
        {
            _nodeName = nodeName;
            _settings = settings;
            SelectedObject = settings;
        }

        public override string NodeName => _nodeName;

        public override void Selected()
        {
        }

        public override void UnSelected()
        {
        }

        public override void Finished()
        {
        }

        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }
}
