using System.Drawing;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI.Extensions
{
    public static class FormExtensions
    {
        /// <summary>
        /// Called before InitializeComponent: gives the form its default font in pixels as at 96
        /// DPI, so the designer's font-based auto scaling finds the designed size on any display
        /// and leaves the layout as drawn.
        /// </summary>
        public static void BeginIgnoreDPI(this Form form)
        {
            var font = form.Font;
            form.Font = new Font(font.FontFamily, font.SizeInPoints * 96f / 72f, font.Style, GraphicsUnit.Pixel);
        }
    }
}
