/*
 * Holds a DateTime fixed at construction, DateTime.MinValue by default, without any locking or
 * atomic operations.
 */
using System;

namespace BelnoRo.Core.Atomics
{
    public class DateTimeWrapper : IAtomic<DateTime>
    {
        public DateTimeWrapper()
        {
            Value = DateTime.MinValue;
        }

        public DateTimeWrapper(ref DateTime dateTime)
        {
            Value = dateTime;
        }

        public DateTime Value { get; }
    }
}
