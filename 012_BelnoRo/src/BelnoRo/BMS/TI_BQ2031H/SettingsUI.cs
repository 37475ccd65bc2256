/*
 * Adapts a BQ2031H_Settings instance to the settings-tree interface and gives it a node name. It
 * hands the same object to the base as SelectedObject, so GetCurrentXML serializes whatever state
 * that instance holds.
 */
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.TI_BQ2031H
{
    public class SettingsUI : BelnoRo.Core.UISupport.ISettingsUI
    {
        private readonly string _nodeName;
        private readonly BQ2031H_Settings _settings;

        public SettingsUI(string nodeName, BQ2031H_Settings settings)
        {
            _nodeName = nodeName;
            _settings = settings;
            base.SelectedObject = settings;
        }

        /// <summary>
        /// Selection changes and finishing need no action here.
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

        public override string NodeName { get { return _nodeName; } }

        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }


}
