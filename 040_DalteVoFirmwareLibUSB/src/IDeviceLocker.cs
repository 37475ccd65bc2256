/*
 * Contract for locking, querying and releasing a bootloader, each reporting its outcome as a bool.
 */
using DalteVo.Firmware.LibUpdate;

namespace DalteVo.Firmware.LibUSB
{
    public interface IDeviceLocker
    {
        bool Lock(Bootloader bootLoader, int lockTimeout, int acquireTimeout=-1);
        bool IsLocked(Bootloader bootLoader);
        bool Release(Bootloader bootLoader);
    }
}
