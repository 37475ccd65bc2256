/*
 * Wraps one PDFSettings object for a settings tree node and sets it as SelectedObject.
 * GetCurrentXML serializes that same instance, so changes made to it show up there. Finished asks
 * the owning PDFReportGenerator to dispose this UI, and selection changes do nothing.
 */
using System.Windows.Forms;
using BelnoRo.Core.UISupport;

namespace BelnoRo.Outputs.PDFGenerator
{
    public class SettingsUI : ISettingsUI
    {
        private readonly PDFSettings _settings;
        private readonly PDFReportGenerator _parent;

        public SettingsUI(string nodeName, PDFSettings settings, PDFReportGenerator parent)
        {
            NodeName = nodeName;
            _settings = settings;
            _parent = parent;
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
            _parent.DisposeSettingsUI();
        }

        public override string NodeName { get; }

        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }
}
