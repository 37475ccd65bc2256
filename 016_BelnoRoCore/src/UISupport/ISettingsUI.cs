using BelnoRo.Core.UISupport.GridBox;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BelnoRo.Core.UISupport
{
    /// <summary>
    /// A settings page of the preferences dialog: a property grid showing one settings object. The
    /// host calls Selected and UnSelected when the page is shown or left, Finished when the dialog
    /// is saved, and stores GetCurrentXML under the plugin's GUID. A value that breaks the
    /// IntegerRule or DirectoryRule of its property is taken back.
    /// </summary>
    public abstract class ISettingsUI : PropertyGrid
    {
        public abstract string NodeName { get; }

        public abstract void Selected();

        public abstract void UnSelected();

        public abstract void Finished();

        public abstract string GetCurrentXML();

        /// <summary>
        /// Moves the splitter so the name column is as wide as the longest property name plus the
        /// given margin in pixels.
        /// </summary>
        public void SetSplitter(int margin)
        {
            var root = SelectedGridItem;
            while (root?.Parent != null) root = root.Parent;
            if (root == null) return;

            var width = Flatten(root.GridItems).Select(i => TextRenderer.MeasureText(i.Label ?? "", Font).Width).DefaultIfEmpty(0).Max();
            // The grid view and its MoveSplitterTo are not public; under another runtime they may not
            // exist, then the splitter stays where it is.
            var view = typeof(PropertyGrid).GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this);
            view?.GetType().GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(view, new object[] { width + margin });
        }

        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            var property = e.ChangedItem.PropertyDescriptor;
            if (property != null && e.ChangedItem is ITypeDescriptorContext item && !Accepts(property, e.ChangedItem.Value))
            {
                property.SetValue(item.Instance, e.OldValue);
                Refresh();
                return;
            }
            base.OnPropertyValueChanged(e);
        }

        private static bool Accepts(PropertyDescriptor property, object value)
        {
            if (property.Attributes[typeof(IntegerRuleAttribute)] is IntegerRuleAttribute range && value is int number)
                return number >= range.Minimum && number <= range.Maximum;

            if (!(property.Attributes[typeof(DirectoryRuleAttribute)] is DirectoryRuleAttribute folder)) return true;
            var rules = folder.Rules;
            var path = value as string;
            if (string.IsNullOrEmpty(path)) return rules.HasFlag(DirectoryRules.AllowEmpty);
            return (!rules.HasFlag(DirectoryRules.Exists) || Directory.Exists(path))
                   && (!rules.HasFlag(DirectoryRules.Readable) || Utils.DirectoryReadable(path))
                   && (!rules.HasFlag(DirectoryRules.Writable) || Utils.DirectoryWritable(path));
        }

        private static System.Collections.Generic.IEnumerable<GridItem> Flatten(GridItemCollection items)
        {
            return items.Cast<GridItem>().SelectMany(i => new[] { i }.Concat(i.Expanded ? Flatten(i.GridItems) : Enumerable.Empty<GridItem>()));
        }
    }
}
