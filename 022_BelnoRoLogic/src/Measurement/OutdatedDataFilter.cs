/*
 * Holds a voltage threshold constant and an empty constructor.
 */
namespace BelnoRo.Logic.Measurement
{
    internal class OutdatedDataFilter
    {
        private const double BATTERY_DROP_CUT_OFF_VOLTAGE_DETECT_VOLTAGE = 0.1;

        public OutdatedDataFilter()
        {
        }
    }
}
