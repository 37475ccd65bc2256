/*
 * Overlay that asks the operator a question; ChoiceMade carries the DialogResult, and GetResult
 * returns it through an out parameter.
 */
using System;
using System.Windows.Forms;

namespace BelnoRo.Core
{
    public interface IOperatorQuestion: IOverlayPanel
    {
        event Action<object, DialogResult> ChoiceMade;
        bool GetResult(out DialogResult result);
    }
}
