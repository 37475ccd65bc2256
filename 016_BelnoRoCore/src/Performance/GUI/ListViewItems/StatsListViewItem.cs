/*
 * A list view row that displays a value held in an IAtomic<T>. Update reads the value and rewrites
 * the value column only when it differs from the last one shown, using an inequality test compiled
 * once per T.
 */
using System;
using System.Linq.Expressions;
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Performance.GUI.ListViewItems
{
    public class StatsListViewItem<T> : StatsListViewItemBase
    {
        private const int NameIndex = 0;
        private const int ValueIndex = 1;

        /// <summary>
        /// Static, so one compiled delegate is shared by every row of the same T.
        /// Expression.NotEqual uses T's != operator, which for T = object is reference inequality.
        /// The false flag makes the Lazy not thread-safe.
        /// </summary>
        private static readonly Lazy<Func<T, T, bool>> HasChanged = new Lazy<Func<T, T, bool>>(() =>
        {
            ParameterExpression t1 = Expression.Parameter(typeof(T));
            ParameterExpression t2 = Expression.Parameter(typeof(T));

            Expression<Func<T, T, bool>> exp = Expression.Lambda<Func<T, T, bool>>(Expression.NotEqual(t1, t2), t1, t2);

            return exp.Compile();
        }, false);

        private readonly IAtomic<T> _atomicValue;
        private readonly string _formatString;
        private T _lastValue;

        public StatsListViewItem(string name, IAtomic<T> obj) : this(name, obj, "{0}")
        {
        }

        public StatsListViewItem(string name, IAtomic<T> obj, string formatString)
            : base(name, string.Format(formatString, default(T)))
        {
            _atomicValue = obj;
            _formatString = formatString;
            _lastValue = default(T);
        }

        public override void Update()
        {
            var newValue = _atomicValue.Value;

            // _lastValue starts at default(T), so a value still at its default causes no redraw;
            // the initial text already shows it.
            if (!HasChanged.Value(newValue, _lastValue))
                return;

            _lastValue = newValue;
            SubItems[ValueIndex].Text = string.Format(_formatString, _atomicValue.Value);
        }
    }
}
