/*
 * Base list view row holding name and value columns, which subclasses refresh in Update.
 */
using System.Windows.Forms;

namespace BelnoRo.Core.Performance.GUI.ListViewItems
{
    public abstract class StatsListViewItemBase : ListViewItem
    {
        public abstract void Update();

        protected StatsListViewItemBase(string name, string value) : base(new[] {name, value})
        {
        }
    }
}
