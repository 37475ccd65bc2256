/*
 * Declares a marker attribute with no members that can be applied to any code element.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BelnoRo.Logic {
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CallTraceAttribute : Attribute { }
}
