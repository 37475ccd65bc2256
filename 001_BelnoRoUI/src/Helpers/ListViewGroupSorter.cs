/*
 * Wraps a ListView to reorder its groups by header text. The groups are copied out, the collection
 * is cleared, and the sorted copy is added back between BeginUpdate and EndUpdate, so the control
 * redraws once. Implicit conversions let a ListView stand in for a sorter, each conversion
 * creating a new wrapper, and equality and hashing defer to the wrapped ListView.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
	internal class ListViewGroupSorter
	{
		internal readonly ListView Listview;

		public static bool operator ==(ListView listview, ListViewGroupSorter sorter) => !ReferenceEquals(sorter, null) && listview == sorter.Listview;
		/// <summary>
		/// Like ==, this returns false when sorter is null.
		/// </summary>
		public static bool operator !=(ListView listview, ListViewGroupSorter sorter) => !ReferenceEquals(sorter, null) && listview != sorter.Listview;
		public static implicit operator ListView(ListViewGroupSorter sorter) => sorter.Listview;
		public static implicit operator ListViewGroupSorter(ListView listview) => new ListViewGroupSorter(listview);

		internal ListViewGroupSorter(ListView listview)
		{
			Listview = listview;
		}

		public void SortGroups(bool ascending)
		{
			Listview.BeginUpdate();
			var groups = Listview.Groups.Cast<ListViewGroup>().ToList();
			Listview.Groups.Clear();
			groups.Sort(new ListViewGroupHeaderSorter(ascending));
			Listview.Groups.AddRange(groups.ToArray());
			Listview.EndUpdate();
		}

		public override bool Equals( object obj) => Listview.Equals( obj);

		public override int GetHashCode() =>Listview.GetHashCode();

		public override string ToString() => Listview.ToString();
	}
}
