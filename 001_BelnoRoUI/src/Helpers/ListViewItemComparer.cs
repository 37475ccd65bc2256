/*
 * Orders ListView rows by the text in one column. Compare tries whole numbers, then decimals, then
 * falls back to an ordinal string comparison, and negates the result for descending order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
    internal class ListViewItemComparer : IComparer
    {
        private readonly int _col;
        private readonly SortOrder _order;

        /// <summary>
        /// _order keeps its default, SortOrder.None, so results are never negated and rows sort
        /// ascending on the first column.
        /// </summary>
        public ListViewItemComparer()
        {
            _col = 0;
        }

        public ListViewItemComparer(int column, SortOrder order)
        {
            _col = column;
            _order = order;
        }

        public int Compare(object x, object y)
        {
            int returnVal;

            var xText = ((ListViewItem)x).SubItems[_col].Text;
            var yText = ((ListViewItem)y).SubItems[_col].Text;
            // Both texts must parse before numbers are compared: "10" sorts after "9", but "10"
            // against "abc" compares ordinally.
            if (int.TryParse(xText, out var xInt) && int.TryParse(yText, out var yInt))
            {
                returnVal = CompareNumber(xInt, yInt);
            }
            else if (double.TryParse(xText, out var xD) && double.TryParse(yText, out var yD))
            {
                returnVal = CompareNumber(xD, yD);
            }
            else
            {
                returnVal = string.CompareOrdinal(xText, yText);
            }

            if (_order == SortOrder.Descending)
            {
                returnVal *= -1;
            }

            return returnVal;
        }

        private int CompareNumber<T>(T x, T y)
        {
            return Comparer<T>.Default.Compare(x, y);
        }
    }
}
