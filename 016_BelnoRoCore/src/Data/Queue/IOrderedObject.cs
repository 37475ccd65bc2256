/*
 * Object carrying a counter that gives its place in an ordering.
 */
namespace BelnoRo.Core.Data.Queue
{
    public interface IOrderedObject
    {
        int OrderCounter { get; }
    }
}
