/*
 * Presents one CustomAppSettings object under a fixed node name: the same instance is stored for
 * serialization and given as the selected object, so edits made through it are what GetCurrentXML
 * returns.
 */
using System.Windows.Forms;
using BelnoRo.Core.UISupport;
using BelnoRo.Outputs.CustomAppStarter.Settings;

namespace BelnoRo.Outputs.CustomAppStarter.GUI
{
    public class SettingsUI : ISettingsUI
    {
        private readonly CustomAppSettings _settings;

        public SettingsUI(string nodeName, CustomAppSettings settings)
        {
            NodeName = nodeName;
            _settings = settings;
            SelectedObject = settings;
        }

        /// <summary>
        /// The lifecycle hooks are empty.
        /// </summary>
        public override void Selected()
        {
        }

        public override void UnSelected()
        {
        }

        public override void Finished()
        {
        }

        public override string NodeName { get; }

        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }
}
