using System;

namespace BelnoRo.Core.Annotations
{
    /// <summary>
    /// Marks a value that may be null, for readers and code analysis; it has no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
