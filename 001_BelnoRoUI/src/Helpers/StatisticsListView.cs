/*
 * Shows the name/value rows supplied by a StatisticsListViewManager in a details list inside a
 * group box. Assigning Manager loads its items, refreshes their values and fits the columns and
 * control height. UpdateStats either refreshes values only or, when the manager reports new
 * sources, reloads the items first. Fitting also reruns once the control gains a parent, because
 * it returns early while Parent is null.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.GUI;
using BelnoRo.Core.Performance.GUI;
using BelnoRo.UI.Helpers;
using System;
using System.Dynamic;

namespace BelnoRo.UI.Helpers
{
    public partial class StatisticsListView : CustomUserControl
    {
        private const int NamePadding = 10;
        private const int WidthMargin = 30;

        public StatisticsListView()
        {
            InitializeComponent();
            ListViewStyles.SetDoubleBuffered(lvStats.Handle);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
                UpdateColumnSizes();
        }

        private void UpdateColumnSizes()
        {
            if (Parent == null || _manager == null || _manager.ListViewItems.Length == 0)
                return;

            // The name column fits the widest first-column text. For example, a widest name of 120
            // px gives 130, and at Width 340 the value column gets 340 - 130 - 30 = 180, never
            // below zero.
            var nameWidth = _manager.ListViewItems
                .Select(lv => new Tuple<Size, Size>(
                    TextRenderer.MeasureText(lv.SubItems[0].Text, Font, Size, TextFormatFlags.NoClipping),
                    TextRenderer.MeasureText(lv.SubItems[1].Text, Font, Size, TextFormatFlags.NoClipping)
                    ))
                .ToArray()
                .Select(sz => sz.Item1.Width)
                .Max();
            const int valueWidth = 0;

            chName.Width = nameWidth + NamePadding;
            chValue.Width = Math.Max(Width - chName.Width - WidthMargin, valueWidth);

            // resize so that all data is displayed, but not stretching outside
            var firstItemTop = lvStats.Items[0].Bounds.Top;
            // Row pitch is the gap between the tops of the first two rows; with only one row it is
            // taken as twice that row's own height.
            var itemHeight = lvStats.Items.Count > 1
                ? lvStats.Items[1].Bounds.Top - lvStats.Items[0].Bounds.Top
                : (lvStats.Items[0].Bounds.Bottom - lvStats.Items[0].Bounds.Top) * 2;
            var halfItemHeight = itemHeight / 2;
            var topDistance = lvStats.Bounds.Top;
            var bottomDistance = groupBox.Bottom - lvStats.Bottom;

            // Example: first row top 20, pitch 17, three rows, list top 18 and bottom gap 3 give
            // 20 + 51 + 8 + 18 + 3 = 100, which includes half a row of slack.
            Height = firstItemTop + itemHeight * lvStats.Items.Count + halfItemHeight + topDistance + bottomDistance;
        }

        public string HeaderTitle
        {
            get { return groupBox.Text; }
            set { groupBox.Text = value; }
        }

        private StatisticsListViewManager _manager;
        public StatisticsListViewManager Manager
        {
            get { return _manager; }
            set
            {
                // Reassigning the same manager does nothing; null is stored, but the current rows
                // stay.
                if (_manager == value)
                    return;

                _manager = value;
                if (value == null)
                    return;

                UpdateListView();
                UpdateStats();
            }
        }

        public void UpdateStats()
        {
            _manager?.Update();
        }

        public void UpdateStats(object stats)
        {
            // With a null manager this falls through to UpdateStats, which then does nothing.
            if (_manager?.UpdateSources(stats) ?? false)
                UpdateListView();
            else
                UpdateStats();
        }

        private void UpdateListView()
        {
            lvStats.BeginUpdate();
            lvStats.Items.Clear();
            lvStats.Items.AddRange(_manager.ListViewItems);
            lvStats.EndUpdate();

            UpdateStats();
            UpdateColumnSizes();
        }
    }
}
