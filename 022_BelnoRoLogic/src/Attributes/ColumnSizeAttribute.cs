using System;
using System.Linq;

namespace BelnoRo.Logic.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public class ColumnSizeAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        /// <value>
        /// The width of the column.
        /// </value>
        public int ColumnWidth { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnSizeAttribute"/> class.
        /// </summary>
        /// <param name="Width">The width.</param>
        public ColumnSizeAttribute(int Width)
        {
            this.ColumnWidth = Width;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Lists every public property found through reflection, one "Name : value" line each,
            // including the TypeId inherited from Attribute.
            var s = ""; var t = this.GetType();
            foreach (var p in t.GetProperties())
            {
                object v = p.GetValue(this, null);
                // Each line ends with CRLF, so the result always ends with a trailing line break.
                s += String.Format("{0} : {1}\r\n", p.Name, v);
            }
            return s;
        }
    }
}
