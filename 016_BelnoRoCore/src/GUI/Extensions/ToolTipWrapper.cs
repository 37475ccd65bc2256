using System.Collections.Generic;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI.Extensions
{
    /// <summary>
    /// Passes a tip text to the tool tip only when it changed for that control, so a value
    /// validated on every change does not restart a shown tip; null or empty removes the tip.
    /// </summary>
    public class ToolTipWrapper
    {
        private readonly ToolTip _toolTip;
        private readonly Dictionary<Control, string> _texts = new Dictionary<Control, string>();

        public ToolTipWrapper(ToolTip toolTip)
        {
            _toolTip = toolTip;
        }

        public void SetToolTip(Control control, string text)
        {
            text = string.IsNullOrEmpty(text) ? null : text;
            if (_texts.TryGetValue(control, out var current) && current == text) return;
            _texts[control] = text;
            _toolTip.SetToolTip(control, text);
        }
    }
}
