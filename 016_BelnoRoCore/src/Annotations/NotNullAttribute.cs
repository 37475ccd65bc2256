using System;

namespace BelnoRo.Core.Annotations
{
    /// <summary>
    /// Marks a value that is never null, for readers and code analysis; it has no effect at run
    /// time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
