using System;

namespace BelnoRo.Core.UISupport.GridBox
{
    /// <summary>
    /// The rules a folder setting must meet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DirectoryRuleAttribute : Attribute
    {
        public DirectoryRuleAttribute(DirectoryRules rules)
        {
            Rules = rules;
        }

        public DirectoryRules Rules { get; }
    }
}
