/*
 * A list view row for one measurement sample, showing the start time plus the sample's millisecond
 * offset, formatted month-first, and the plugin name.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core.Data;

namespace BelnoRo.UI.Measurements
{
    internal class MeasurementDataListViewItem : ListViewItem
    {
        public MeasurementDataListViewItem(IMeasurementData data, DateTime startTime)
            : base(
                   new[] { startTime.AddMilliseconds(data.TimeMS).ToString("MM-dd-yyyy HH:mm:ss"), data.PluginName })
        {
            MeasurementData = data;
        }

        public IMeasurementData MeasurementData { get; set; }
    }
}
