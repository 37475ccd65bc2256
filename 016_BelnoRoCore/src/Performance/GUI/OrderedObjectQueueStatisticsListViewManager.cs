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
    public class OrderedObjectQueueStatisticsListViewManager : StatisticsListViewManager

    {
        #region Fields

        /// <summary>
        /// Only replaced through UpdateSources, which rebuilds the rows for each new object.
        /// </summary>
        private OrderedObjectQueueStatistics _statistics;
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
        /// Routes construction through UpdateSources so the rows are built in one place. A null
        /// argument matches the unset field, so no rows are built and the view starts empty.
        /// </summary>
        public OrderedObjectQueueStatisticsListViewManager(OrderedObjectQueueStatistics stats)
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
            // Reference comparison: passing the same object again keeps the existing rows and
            // reports false.
            if (stats == Statistics)
                return false;

            // Throws InvalidCastException for any other non-null type, before the old rows are
            // touched.
            _statistics = (OrderedObjectQueueStatistics)stats;


            OrderedObjectQueueStatistics s = _statistics;

            // Clears every row so that rows bound to the previous source are not shown alongside
            // the new ones.
            _views.RemoveAll(b => true);

            // Each value is passed in when the row is built, so the statistics are bound at this
            // point; a new source needs a new call here. "{0:0.00}" shows two decimals, for
            // example 12.345 as "12.35".
            _views.AddRange(new StatsListViewItemBase[]
            {
                new StatsListViewItem<UInt32>("Added Input", s.AddedInputItems),
                new StatsListViewItem<UInt32>("Queued Input", s.QueuedInputItems),
                new StatsListViewItem<double>("Input [p/s]", s.InputThroughput.PacketsPerSecond, "{0:0.00}"),
                new StatsListViewItem<double>("Average Processing Time [ms]", s.InputProcessingDuration.AverageDuration, "{0:0.00}"),
                new StatsListViewItem<Int64>("Processed Input", s.ProcessedInputItems),
                new StatsListViewItem<UInt32>("Reordered Items", s.ReorderingInputItems),
                new StatsListViewItem<UInt32>("Repeated Items", s.RepeatedInputItems),
                new StatsListViewItem<UInt32>("Dropped Items", s.DroppedInputItems),
                new StatsListViewItem<UInt32>("Lost Items", s.LostInputItems),
                new StatsListViewItem<UInt32>("Flushed Items", s.FlushedInputItems),

            });
            // True means the rows were rebuilt and callers should read ListViewItems again.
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
        /// Null-conditional because the source may never have been set.
        /// </summary>
        public override void ResetStats()
        {
            _statistics?.Reset();
        }
        #endregion

    }
}
