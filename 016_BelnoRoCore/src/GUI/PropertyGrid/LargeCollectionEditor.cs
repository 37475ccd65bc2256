using System;
using System.ComponentModel.Design;
using System.Drawing;

namespace BelnoRo.Core.GUI.PropertyGrid
{
    /// <summary>
    /// Collection editor in a larger window, for items with many or long properties.
    /// </summary>
    public class LargeCollectionEditor : CollectionEditor
    {
        public LargeCollectionEditor(Type type) : base(type)
        {
        }

        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            form.Size = new Size(800, 600);
            return form;
        }
    }
}
