/*
 * Holds one text label spanning a time range: start offset and text fixed at construction, stop
 * offset set later by Finished. ToString gives one tab-separated line, start and stop with six
 * decimals in invariant culture, then the text, plus " (VALUE)" when ValueItem is true.
 */
using System.Globalization;

namespace BelnoRo.Core.Data
{
    public class AudacityLabel
    {
        public AudacityLabel(bool valueItem, double startOffset, string label)
        {
            ValueItem = valueItem;
            StartOffset = startOffset;
            Label = label;
        }

        /// <summary>
        /// StopOffset stays 0 until this runs.
        /// </summary>
        public void Finished(double stopOffset)
        {
            StopOffset = stopOffset;
        }

        public bool ValueItem { get; }

        public double StartOffset { get; }

        public double StopOffset { get; private set; }

        public string Label { get; }

        public override string ToString()
        {
            if (!ValueItem)
            {
                return StartOffset.ToString("F6", CultureInfo.InvariantCulture) + "\t" +
                       StopOffset.ToString("F6", CultureInfo.InvariantCulture) + "\t" + Label;
            }

            return StartOffset.ToString("F6", CultureInfo.InvariantCulture) + "\t" +
                   StopOffset.ToString("F6", CultureInfo.InvariantCulture) + "\t" + Label + " (VALUE)";
        }
    }
}
