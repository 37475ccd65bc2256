/*
 * Exception with an optional message; unlike the other exception types here it is not marked
 * Serializable.
 */
using System;

namespace BelnoRo.Core
{
    public class NonLoggableException : Exception
    {
        public NonLoggableException()
        {

        }

        public NonLoggableException(string message)
            : base(message)
        {

        }
    }
}
