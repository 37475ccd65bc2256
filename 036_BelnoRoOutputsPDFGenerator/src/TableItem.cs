using iTextSharp.text;

namespace BelnoRo.Outputs.PDFGenerator
{
    /// <summary>
    /// One table cell: its text, alignment and an optional background colour.
    /// </summary>
    internal struct TableItem
    {
        /// <summary>
        /// A null bgColor leaves BackColor unset; a label with no alignment is left-aligned.
        /// </summary>
        public TableItem(string name, int alignment = Element.ALIGN_LEFT, BaseColor bgColor = null)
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
