using iTextSharp.text;

namespace BelnoRo.Outputs.PDFGenerator
{
    /// <summary>
    /// One table cell: its text, alignment and an optional background colour.
    /// </summary>
    internal struct TableItem
    {
        /// <summary>
        /// A null bgColor leaves BackColor unset.
        /// </summary>
        public TableItem(string name, int alignment, BaseColor bgColor = null)
        {
            ItemName = name;
            Alignment = alignment;
            BackColor = bgColor;
        }

        public string ItemName { get; }
        public int Alignment { get; }
        public BaseColor BackColor { get; }
    }
}
