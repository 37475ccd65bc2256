/*
 * Typed copy contract; Clone returns T instead of object.
 */
namespace BelnoRo.Core.Data
{
    public interface ICloneable<T>
    {
        T Clone();
    }
}
