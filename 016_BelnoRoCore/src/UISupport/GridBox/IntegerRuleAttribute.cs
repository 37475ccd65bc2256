using System;

namespace BelnoRo.Core.UISupport.GridBox
{
    /// <summary>
    /// The range, bounds included, an integer setting must lie in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IntegerRuleAttribute : Attribute
    {
        public IntegerRuleAttribute(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public int Minimum { get; }
        public int Maximum { get; }
    }
}
