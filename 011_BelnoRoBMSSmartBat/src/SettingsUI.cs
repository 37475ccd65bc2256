/*
 * Wraps a SmartBatSettings object and a node name for the host's settings tree. It exposes the
 * object for editing through SelectedObject and returns its XML through GetCurrentXML; the
 * Selected, UnSelected and Finished hooks do nothing.
 */
using BelnoRo.Core.UISupport;
using System.Windows.Forms;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.SmartBat
{
    public class SettingsUI : ISettingsUI
    {
        private string _nodeName;
        private SmartBatSettings _settings;

        public SettingsUI(string nodeName, SmartBatSettings settings)
        {
            this._nodeName = nodeName;
            this._settings = settings;
            // SelectedObject and _settings are the same instance, so edits made in the editor show
            // up in the text GetCurrentXML returns.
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

        public override string NodeName
        {
            get { return _nodeName; }
        }

        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }
}
