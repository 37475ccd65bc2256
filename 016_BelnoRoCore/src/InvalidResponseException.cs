/*
 * Serializable exception offering only a parameterless and a message constructor.
 */
using System;

namespace BelnoRo.Core
{
    [Serializable]
    public class InvalidResponseException : Exception
    {
        public InvalidResponseException()
        {
        }

        public InvalidResponseException(string message) :base(message)
        {

        }
    }
}
