/*
 * Default IDeviceLocker whose virtual methods each return true without reading or changing any
 * state, so every lock, check and release reports success unless a subclass overrides them.
 */
using System.Collections.Concurrent;
using DalteVo.Firmware.LibUpdate;

namespace DalteVo.Firmware.LibUSB
{
    // ReSharper disable MemberCanBeProtected.Global
    public class DeviceLocker : IDeviceLocker
    {
        private static readonly ConcurrentDictionary<Bootloader, DeviceLock> _locks =
            new ConcurrentDictionary<Bootloader, DeviceLock>();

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
