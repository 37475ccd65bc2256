/*
 * Serializable exception constructed with or without a message, carrying no further data.
 */
using System;

namespace BelnoRo.Core
{
    [Serializable]
    public class InvalidInternalValue : Exception
    {
        public InvalidInternalValue()
        {
        }

        public InvalidInternalValue(string message) :base(message)
        {

        }
    }
}
