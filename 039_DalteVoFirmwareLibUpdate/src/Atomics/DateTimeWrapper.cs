/*
 * Holds a DateTime fixed at construction, DateTime.MinValue by default; the ref argument is only
 * read and copied.
 */
using System;

namespace DalteVo.Firmware.LibUpdate.Atomics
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
