/*
 * Base for checksums seeded by init; CalculateStd seeds with default(TU), zero for numeric types.
 */
namespace BelnoRo.Core.Checksums
{
    public abstract class ChecksumProvider<T, TU>
    {
        public abstract TU Calculate(TU init, params T[] data);

        public TU CalculateStd(params T[] data)
        {
            return Calculate(default(TU), data);
        }
    }
}
