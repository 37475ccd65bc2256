/*
 * Serializable exception type with an optional message and no extra fields.
 */
using System;

namespace BelnoRo.Core
{
    [Serializable]
    public class InvalidRequestException : Exception
    {
        public InvalidRequestException()
        {
        }

        public InvalidRequestException(string message) :base(message)
        {

        }
    }
}
