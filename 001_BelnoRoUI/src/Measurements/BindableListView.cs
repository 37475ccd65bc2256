using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Logic.Attributes;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// A details list view that shows the items of a data source: one column per browsable
    /// property of the item type (header from its display name, width from ColumnSize, the
    /// property name in the column's Tag) and one row per item. <see cref="SetDataBinding"/>
    /// fills it again from the current source.
    /// </summary>
    internal class BindableListView : ListView
    {
        private object _dataSource;

        public BindableListView()
        {
            View = View.Details;
        }

        [DefaultValue(null)]
        public string DataMember { get; set; }

        [DefaultValue(null)]
        public object DataSource
        {
            get => _dataSource;
            set
            {
                // A bound list (such as a BindingSource) refreshes the rows whenever it changes.
                if (_dataSource is IBindingList oldList)
                    oldList.ListChanged -= DataSource_ListChanged;
                _dataSource = value;
                if (_dataSource is IBindingList newList)
                    newList.ListChanged += DataSource_ListChanged;
                SetDataBinding();
            }
        }

        private void DataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (!IsDisposed)
                SetDataBinding();
        }

        /// <summary>
        /// Rebuilds the columns (when the item type changed) and the rows from the data source.
        /// </summary>
        public void SetDataBinding()
        {
            var list = ListBindingHelper.GetList(_dataSource, DataMember) as IEnumerable;
            // The properties of the list's items (Mono implements no overload with a data member).
            var properties = ListBindingHelper.GetListItemProperties(list)
                .Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToArray();

            BeginUpdate();
            try
            {
                if (!Columns.Cast<ColumnHeader>().Select(c => c.Tag as string).SequenceEqual(properties.Select(p => p.Name)))
                {
                    Columns.Clear();
                    foreach (var property in properties)
                    {
                        var size = property.Attributes.OfType<ColumnSizeAttribute>().FirstOrDefault();
                        Columns.Add(new ColumnHeader { Text = property.DisplayName, Tag = property.Name, Width = size?.ColumnWidth ?? 100 });
                    }
                }

                Items.Clear();
                if (list == null || properties.Length == 0)
                    return;
                foreach (var item in list)
                {
                    var values = properties.Select(p => p.GetValue(item)?.ToString() ?? "").ToArray();
                    Items.Add(new ListViewItem(values) { Tag = item });
                }
            }
            finally
            {
                EndUpdate();
            }
        }
    }
}
