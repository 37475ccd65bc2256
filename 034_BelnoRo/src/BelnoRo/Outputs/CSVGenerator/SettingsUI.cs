/*
 * Settings page that shows a CSVSettings object: the constructor makes it the SelectedObject and
 * keeps the node name, NodeName returns that name, and GetCurrentXML serializes the object as it
 * currently stands. The selection and finish hooks do nothing.
 */
using BelnoRo.Core.UISupport;

namespace BelnoRo.Outputs.CSVGenerator
{
    public class SettingsUI : ISettingsUI
    {
        private string _nodeName = null;
        private CSVSettings _settings = null;

        public SettingsUI(string nodeName, CSVSettings settings)
        {
            this._nodeName = nodeName;
            this._settings = settings;
            this.SelectedObject = settings;
        }

        #region Setting UI Control Interface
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
            get { return this._nodeName; }
        }

        public override string GetCurrentXML()
        {
            return this._settings.GetXML();
        }

        #endregion
    }
}
