/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace BelnoRo.Logic.Measurement
{
    internal class OutputGenerator
    {
        public OutputGenerator( )
        {
        }
    }
}
