/*
 * Presents a Galmetra_Settings instance as a settings node. The constructor assigns the instance
 * to SelectedObject, and GetCurrentXML serializes that same instance. The selection and finish
 * hooks do nothing.
 */
using System.Windows.Forms;
using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.Galmetra
{
    public class SettingsUI : ISettingsUI
    {
        private readonly string _nodeName;
        private readonly Galmetra_Settings _settings;

        public SettingsUI(string nodeName, Galmetra_Settings settings)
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
