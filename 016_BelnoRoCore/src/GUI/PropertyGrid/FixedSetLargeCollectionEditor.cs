using System;

namespace BelnoRo.Core.GUI.PropertyGrid
{
    /// <summary>
    /// Large collection editor for a set whose items can be edited but not removed or added.
    /// </summary>
    public class FixedSetLargeCollectionEditor : LargeCollectionEditor
    {
        public FixedSetLargeCollectionEditor(Type type) : base(type)
        {
        }

        protected override bool CanRemoveInstance(object value) => false;

        protected override object CreateInstance(Type itemType) =>
            throw new NotSupportedException("The items of this set are fixed; only their values can be changed.");
    }
}
