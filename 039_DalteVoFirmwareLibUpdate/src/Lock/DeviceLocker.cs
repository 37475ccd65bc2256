using System.Collections.Concurrent;

namespace DalteVo.Firmware.LibUpdate.Lock
{
    public class DeviceLocker : IDeviceLocker
    {
        static readonly ConcurrentDictionary<Bootloader, DeviceLock> _locks = new ConcurrentDictionary<Bootloader, DeviceLock>();

        public virtual bool Lock(Bootloader bootLoader, int lockTimeout, int acquireTimeout = -1)
        {
            return true;
        }

        public virtual bool IsLocked(Bootloader bootLoader)
        {
            return true;
        }

        public virtual bool Release(Bootloader deviceLock)
        {
            return true;
        }
    }
}
