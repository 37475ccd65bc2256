/*
 * Shows a transaction manager's statistics as list view rows and can rebind them to a different
 * statistics object. The constructor and later callers both go through UpdateSources, which casts
 * the object, discards all rows and builds a fresh set against it. Update polls each row, and
 * ResetStats resets whichever statistics object is bound.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.Core.Performance.GUI
{
    public class TransactionManagerListViewManager<T> : StatisticsListViewManager where T : class, ITransaction
    {
        private TransactionManagerStatistics<T> _statistics;
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        public TransactionManagerListViewManager(TransactionManagerStatistics<T> stats)
        {
            // UpdateSources is sealed, so this virtual call from the constructor cannot reach a
            // subclass override that would run before the subclass constructor.
            UpdateSources(stats);
        }

        public sealed override bool UpdateSources(object stats)
        {
            // This is a reference comparison. Passing the bound object returns false and keeps the
            // rows, and a null stats at construction also returns false, leaving no rows and
            // _statistics null.
            if (stats == Statistics)
                return false;
            _statistics = (TransactionManagerStatistics<T>)stats;

            var s = _statistics;
            // Clears the list. Arrays taken earlier from ListViewItems still hold the discarded
            // rows, so callers must fetch ListViewItems again after a true return.
            _views.RemoveAll(b => true);
            // StatsListViewItem rows bind to atomics taken from s now, while the delegates read
            // the _statistics field at update time; both refer to the same object until the next
            // rebind.
            _views.AddRange(new StatsListViewItemBase[]
            {
                new StatsListViewItem<object>   ("Holder", s.Holder),
                new SynchronizedStatsListViewItem<string>("BMS Plugin State", () => s.MainPlugin.Value?.BmsPluginState ?? "Unkown"),
                
                new StatsListViewItem<long>     ("Queued", s.QueuedItems),
                new StatsListViewItem<double>   ("Packets per Second", s.Throughput.PacketsPerSecond, "{0:0.00}"),
                new StatsListViewItem<double>   ("Average transaction time", s.Duration.AverageDuration, "{0:0.00}"),

                new StatsListViewItem<long>     ("Processed", s.ProcessedItems),
                new StatsListViewItem<long>     ("Successful", s.SuccessfullItems),
                new StatsListViewItem<long>     ("Async Messages", s.AsyncItems),

                new StatsListViewItem<long>     ("Dropped", s.DroppedItems),
                new StatsListViewItem<long>     ("Timedout", s.TimedoutItems),
                new StatsListViewItem<long>     ("Failed", s.FailedItems),
                new StatsListViewItem<long>     ("Dropped through timeout", s.TimeoutDroppedItems),

                new SynchronizedStatsListViewItem<int>  ("Transaction ID",     () => _statistics.TransactionId),
                new SynchronizedStatsListViewItem<string>("Current Transaction",() => _statistics.CurrentTransaction.Value?.StatsString ?? "<< none>>"),
                new SynchronizedStatsListViewItem<string>("Previous Transaction",() => _statistics.PreviousTransaction.Value?.StatsString ?? "<< none>>"),
                new SynchronizedStatsListViewItem<string>("Last Response",      () => _statistics.LastResponse?.ToString() ?? "<< none>>"),
            });
            return true;
        }

        public override void Update()
        {
            foreach (var view in _views)
                view.Update();
        }

        /// <summary>
        /// Does nothing while no statistics object is bound.
        /// </summary>
        public override void ResetStats() => _statistics?.Reset();

        public override object Statistics => _statistics;
        public override ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
   }
}
