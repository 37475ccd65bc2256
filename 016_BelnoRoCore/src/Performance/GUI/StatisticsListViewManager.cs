using System.Windows.Forms;

namespace BelnoRo.Core.Performance.GUI
{
    /// <summary>
    /// Provides some methods for statistics display in GUI
    /// </summary>
    public abstract class StatisticsListViewManager
    {

        #region Methods

        /// <summary>
        /// Updates Statistics data sources
        /// </summary>
        /// <param name="stats">The new statistics source</param>
        /// <returns>True on success</returns>
        public abstract bool UpdateSources(object stats);

        /// <summary>
        /// Updates Statistics ListView Items
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Gets the underlying statistics object
        /// </summary>
        public abstract object Statistics { get;  }

        /// <summary>
        /// Gets the ListViewItems
        /// </summary>
        public abstract ListViewItem[] ListViewItems { get; }

        /// <summary>
        /// Does nothing by default, so managers without resettable counters can leave it alone.
        /// </summary>
        public virtual void ResetStats() { }

        #endregion

        #region Constructor
        /// <summary>
        /// Only derived managers create instances.
        /// </summary>
        protected StatisticsListViewManager()
        {
        }

        #endregion
    }
}
