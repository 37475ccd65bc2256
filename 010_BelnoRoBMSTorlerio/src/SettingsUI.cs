namespace BelnoRo.BMS.Torlerio
{
    using Core.UISupport;

    /// <summary>
    /// The settings page: a property grid that edits the plug-in's own settings object, so that
    /// GetCurrentXML gives every edit made so far.
    /// </summary>
    public class SettingsUI : ISettingsUI
    {
        private readonly string _nodeName;
        private readonly TorlerioBmsSettings _settings;

        public SettingsUI(string nodeName, TorlerioBmsSettings settings)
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

        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }
}
