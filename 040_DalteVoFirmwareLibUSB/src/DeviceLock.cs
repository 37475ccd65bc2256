/*
 * Bundles the state for one bootloader lock: a semaphore that starts with no free slot and allows
 * at most one, and an absolute UTC expiry computed once from a millisecond timeout.
 */
using System;
using System.Threading;
using DalteVo.Firmware.LibUpdate;

namespace DalteVo.Firmware.LibUSB
{
    public class DeviceLock
    {
        public DeviceLock(IDeviceLocker locker, Bootloader bootLoader, int timeout)
        {
            Lock = new Semaphore(0, 1);
            Locker = locker;
            Bootloader = bootLoader;
            LockTimedOut = DateTime.UtcNow.AddMilliseconds(timeout);
        }

        public IDeviceLocker Locker { get; }
        public Semaphore Lock { get; }
        public Bootloader Bootloader { get; }
        public DateTime LockTimedOut { get; }
    }
}
