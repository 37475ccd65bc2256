/*
 * Stores a minimum and maximum, either given directly or taken from an array. For example, {3.1,
 * 2.9, 3.3} gives Min 2.9 and Max 3.3.
 */
using System.Linq;

namespace BelnoRo.Core.Plugins
{
    public class MinMaxValue
    {
        #region Constructor

        public MinMaxValue(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public MinMaxValue(double[] values)
        {
            // A null or empty array leaves both Min and Max at their default of 0 instead of
            // throwing.
            if (values != null && values.Any())
            {
                Min = values.Min();
                Max = values.Max();
            }
        }

        #endregion Constructor

        public double Min { get; set; }

        public double Max { get; set; }
    }
}
