/*
 * Exposes a read-only Value, and the out modifier makes the interface covariant in T.
 */
namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public interface IAtomic<out T>
    {
        T Value { get; }
    }
}
