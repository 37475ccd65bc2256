/*
 * Serializable exception constructed only with a message.
 */
using System;

namespace BelnoRo.Core
{
    [Serializable]
    public class DebugException : Exception
    {
        public DebugException(string message)
            : base(message)
        { }
    }
}
