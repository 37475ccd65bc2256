using System;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Lock
{
    public class DeviceLock
    {
        public DeviceLock(IDeviceLocker locker, Bootloader bootLoader, int timeout)
        {
            Locker = locker;
            Bootloader = bootLoader;
            LockTimedOut = DateTime.UtcNow.AddMilliseconds(timeout);
            Lock = new Semaphore(0, 1);
        }

        public IDeviceLocker Locker { get; }
        public Semaphore Lock { get; }
        public Bootloader Bootloader { get; }
        public DateTime LockTimedOut { get; }
    }
}
