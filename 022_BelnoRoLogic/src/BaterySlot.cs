/*
 * Declares an internal class with only an empty public constructor.
 */
namespace BelnoRo.Logic
{
    class BaterySlot
    {
        public BaterySlot()
        {}
    }
}
