/*
 * Orders list view groups by header text using ordinal, character-code comparison; descending
 * order swaps the two arguments.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
	internal class ListViewGroupHeaderSorter : IComparer<ListViewGroup>
	{
		private readonly bool _ascending;

		public ListViewGroupHeaderSorter(bool ascending) => this._ascending = ascending;

		public int Compare(ListViewGroup x, ListViewGroup y) => _ascending ? string.CompareOrdinal(x.Header, y.Header) : string.CompareOrdinal(y.Header, x.Header);
	}
}
