/*
 * Selects automatic or forced invocation for GUI extension calls.
 */
#region + Imports +

using System.Windows.Forms;

#endregion

namespace BelnoRo.Core.GUI.Extensions
{
    public enum InvokeAction
    {
        Automatically,
        Force
    }
}
