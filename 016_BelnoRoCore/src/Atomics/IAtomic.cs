/*
 * Read-only value contract; BusSync extends it and locks on its implementers.
 */
namespace BelnoRo.Core.Atomics
{
    public interface IAtomic<out T>
    {
        T Value { get; }
    }
}
