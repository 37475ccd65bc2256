/*
 * Locks, queries and releases a Bootloader. Lock takes a lock timeout and an optional acquire
 * timeout that defaults to -1.
 */
namespace DalteVo.Firmware.LibUpdate.Lock
{
    public interface IDeviceLocker
    {
        bool Lock(Bootloader bootLoader, int lockTimeout, int acquireTimeout = -1);
        bool IsLocked(Bootloader bootLoader);
        bool Release(Bootloader bootLoader);
    }
}
