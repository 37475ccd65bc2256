/*
 * Property-grid editor that draws a checkbox glyph beside bool values instead of showing them only
 * as text.
 */
using BelnoRo.Text.Localization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BelnoRo.Text.Localization
{
   public class BooleanCheckBox : UITypeEditor
   {
      public override bool GetPaintValueSupported(ITypeDescriptorContext context)
      {
         // Painting is claimed only for bool-typed properties; other types fall back to the base
         // editor's answer.
         if (context.PropertyDescriptor.PropertyType == typeof(bool))
            return true;
         return base.GetPaintValueSupported(context);
      }

      public override void PaintValue(PaintValueEventArgs e)
      {
         if (e.Value is bool)
         {
            // True draws a checked box and false an unchecked one, filling the cell bounds the
            // grid supplies.
            ControlPaint.DrawCheckBox(e.Graphics, e.Bounds, (bool)e.Value ? ButtonState.Checked : ButtonState.Normal);
         }
         else
            base.PaintValue(e);
      }
   }
}
