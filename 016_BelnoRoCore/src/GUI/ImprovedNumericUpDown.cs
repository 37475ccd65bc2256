/*
 * A NumericUpDown where Return raises LostFocus and selects the whole text, and where edit-text
 * validation does nothing.
 */
using System;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI
{
  /// <summary>
  /// Fungerar bättre än standard NumericUpDown
  /// </summary>
  public class ImprovedNumericUpDown : NumericUpDown
  {

    protected override void ValidateEditText()
    {
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        this.InvokeLostFocus(this, EventArgs.Empty);

        // Return is consumed here and not passed to the base handler.
        this.Select(0, Text.Length);
        return;
      }

      base.OnKeyUp(e);
    }
  }
}
