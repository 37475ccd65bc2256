using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.Core.Performance.GUI
{
    /// <summary>
    /// Provides some methods for statistics display in GUI
    /// </summary>
    public class StreamStatisticsListViewManager : StatisticsListViewManager

    {
        #region Fields

        /// <summary>
        /// Only replaced through UpdateSources, which rebuilds the rows for each new object.
        /// </summary>
        private StreamStatisticsManager _statistics;
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        #endregion

        #region Properties

        /// <summary>
        /// Returns the current source, or null if construction was given null.
        /// </summary>
        public override object Statistics => _statistics;

        public override System.Windows.Forms.ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the rows through UpdateSources. A null argument equals the unset field, so the
        /// view starts with no rows.
        /// </summary>
        public StreamStatisticsListViewManager(StreamStatisticsManager stats)
        {
            UpdateSources(stats);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates Statistics data sources
        /// </summary>
        /// <param name="stats">The new statistics source</param>
        /// <returns>True on success</returns>
        public sealed override bool UpdateSources(object stats)
        {

            // Same reference means the rows already match this source; nothing is rebuilt and
            // false is returned.
            if (stats == Statistics)
                return false;

            // A source of another type throws here, before the existing rows are cleared.
            _statistics = (StreamStatisticsManager)stats;


            StreamStatisticsManager s = _statistics;

            // Removes the rows tied to the old source before adding the new set.
            _views.RemoveAll(b => true);

            // Output rows come first and input rows follow; this list sets the display order.
            // Doubles show two decimals, for example 3.14159 as "3.14".
            _views.AddRange(new StatsListViewItemBase[]
            {
                new StatsListViewItem<Int64>("Queued Output", s.QueuedOutputItems),
                new StatsListViewItem<double>("Output [p/s]", s.OutputThroughput.PacketsPerSecond, "{0:0.00}"),
                new StatsListViewItem<double>("Average Write Time [ms]", s.OutputWriteDuration.AverageDuration, "{0:0.00}"),
                new StatsListViewItem<Int64>("Processed Output", s.ProcessedOutputItems),
                new StatsListViewItem<Int64>("Successful Writes", s.SuccessfullOutputItems),
                new StatsListViewItem<Int64>("Failed Writes", s.FailedOutputItems),

                new StatsListViewItem<Int64>("Queued Input", s.QueuedInputItems),
                new StatsListViewItem<double>("Input [p/s]", s.InputThroughput.PacketsPerSecond, "{0:0.00}"),
                new StatsListViewItem<double>("Average Read Time [ms]", s.InputReadDuration.AverageDuration, "{0:0.00}"),
                new StatsListViewItem<double>("Average Processing Time [ms]", s.InputProcessingDuration.AverageDuration, "{0:0.00}"),
                new StatsListViewItem<Int64>("Processed Input", s.ProcessedInputItems),
                new StatsListViewItem<Int64>("Successful Processed", s.SuccessfullInputItems),
                new StatsListViewItem<Int64>("Processing Failures", s.FailedInputItems),

            });
            // True tells the caller the row set was replaced.
            return true;
        }

        /// <summary>
        /// Updates Statistics ListView Items
        /// </summary>
        public override void Update()
        {
            foreach (var it in _views)
                it.Update();
        }

        /// <summary>
        /// Null-conditional because a null source leaves the field unset.
        /// </summary>
        public override void ResetStats()
        {
           _statistics?.Reset();
        }
        #endregion

    }
}
