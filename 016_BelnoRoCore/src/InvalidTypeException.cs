/*
 * Serializable exception that takes an optional message and adds no members.
 */
using System;

namespace BelnoRo.Core
{
    [Serializable]
    public class InvalidTypeException : Exception
    {
        public InvalidTypeException()
        {
        }

        public InvalidTypeException(string message) :base(message)
        {

        }
    }
}
