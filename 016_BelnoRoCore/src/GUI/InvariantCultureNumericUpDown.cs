/*
 * A NumericUpDown that turns both '.' and ',' keystrokes into the current culture's decimal
 * separator. It also offers setters that clamp a value into Minimum..Maximum.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI
{
  public class InvariantCultureNumericUpDown : NumericUpDown
  {
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      if (e.KeyChar == '.' || e.KeyChar == ',')
        e.KeyChar = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

      base.OnKeyPress(e);
    }

    public void SetValueClipped(double value)
    {
      // Code-driven updates are skipped while the control has focus, or once the user has changed
      // a NumericUpDownEx, so typed input is not overwritten.
      if ( this is NumericUpDownEx numex && numex.UserChanged )
        return;

      if ( this.Focused )
        return;

      // For example, with a range of 0..10, a value of 12.5 becomes 10.
      value = Math.Min(value, (double)this.Maximum);
      value = Math.Max(value, (double)this.Minimum);

      this.Value = (Decimal)value;
    }

    public void SetValueClipped( decimal value ) => SetValueClipped( (double)value );
    public void SetValueClipped( int value ) => SetValueClipped( (double)value );
  }
}
