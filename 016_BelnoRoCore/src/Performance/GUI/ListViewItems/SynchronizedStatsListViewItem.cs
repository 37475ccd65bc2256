/*
 * A list view row whose value comes from a delegate called on each Update; the value column is
 * rewritten only when the result differs from the last one shown.
 */
using System;
using System.Linq.Expressions;

namespace BelnoRo.Core.Performance.GUI.ListViewItems
{
    public class SynchronizedStatsListViewItem<T> : StatsListViewItemBase
    {
        private const int NameIndex = 0;
        private const int ValueIndex = 1;

        private readonly string _formatString;
        private readonly Func<T> _updateFunction;
        private T _lastValue;

        public SynchronizedStatsListViewItem(string name, Func<T> obj) : this(name, obj, "{0}")
        {
        }

        public SynchronizedStatsListViewItem(string name, Func<T> obj, string formatString)
            : base(name, string.Format(formatString, default(T)))
        {
            _formatString = formatString;
            _updateFunction = obj;
            // For string rows default(T) is null, so the first text is empty, and a delegate that
            // keeps returning null never triggers a redraw.
            _lastValue = default(T);
        }

        public override void Update()
        {
            var newValue = _updateFunction();

            if (!HasChanged.Value(newValue, _lastValue))
                return;

            _lastValue = newValue;
            SubItems[ValueIndex].Text = string.Format(_formatString, newValue);
        }
        /// <summary>
        /// An instance field, so each row compiles its own comparer on first use; true makes the
        /// Lazy thread-safe. For string, != compares content.
        /// </summary>
        private readonly Lazy<Func<T, T, bool>> HasChanged = new Lazy<Func<T, T, bool>>(() =>
        {
            ParameterExpression t1 = Expression.Parameter(typeof(T));
            ParameterExpression t2 = Expression.Parameter(typeof(T));

            Expression<Func<T, T, bool>> exp = Expression.Lambda<Func<T, T, bool>>(Expression.NotEqual(t1, t2), t1, t2);

            return exp.Compile();
        }, true);
    }
}
