/*
 * Adds soft limits to a numeric box. Values outside SoftMinimum..SoftMaximum are still accepted,
 * but the box gets a red border and, when formats are set, a tooltip explaining the limit.
 * SoftValidate recomputes both after any change to a limit, format or value, then repaints. The
 * box also selects all text on entry and on clicks while focused. It raises ValueChanged only for
 * changes made after it gained focus and marks those as UserChanged, which stops the base class's
 * clipped setters from overwriting the user's value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BelnoRo.Core.GUI.Extensions;
using System.Drawing;
using System.Globalization;

namespace BelnoRo.Core.GUI
{
  public class NumericUpDownEx : InvariantCultureNumericUpDown
  {
    /// <summary>
    /// Matches the {0} and {1} placeholders. SetFormat requires exactly two matches.
    /// </summary>
    private static readonly Regex FormatRegex = new Regex("{[01]}", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private const decimal DefaultSoftMaximum = 100;

    private decimal _softMinimum;
    private decimal _softMaximum = DefaultSoftMaximum;
    private ToolTipWrapper _tooltip;

    [DefaultValue(typeof(Decimal), "100")]
    public Decimal SoftMaximum
    {
      get => _softMaximum;
      set
      {
        _softMaximum = value;
        SoftValidate();
      }
    }

    [DefaultValue(typeof(Decimal), "0")]
    public Decimal SoftMinimum
    {
      get => _softMinimum;
      set
      {
        _softMinimum = value;
        SoftValidate();
      }
    }

    /// <summary>
    /// Values are compared at three decimals. Value 100.0004 against SoftMaximum 100 is not
    /// flagged, but 100.0006 rounds to 100.001 and is.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SoftInvalidMaximum => Math.Round(Value, 3) > Math.Round(SoftMaximum, 3);

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SoftInvalidMinimum => Math.Round(Value, 3) < Math.Round(SoftMinimum, 3);

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    private bool SoftInvalid => SoftInvalidMaximum || SoftInvalidMinimum;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UserChanged { get; set; }

    public void SoftValidate()
    {
      // When both formats are set, {1} receives the whole range, such as "0 - 100", instead of the
      // single limit that was crossed.
      bool combined = _softMinimumFormat != null && _softMaximumFormat != null;

      // The maximum is checked first. If a side is out of range but has no format, the current
      // tooltip text is left as it is.
      if (SoftInvalidMaximum && _softMaximumFormat != null)
      {
        SetTooltipText(Utils.Format(_softMaximumFormat, this.Value, combined ? CombinedMinMax : SoftMaximum.ToString(CultureInfo.InvariantCulture)));
      }
      else if (SoftInvalidMinimum && _softMinimumFormat != null)
      {
        SetTooltipText(Utils.Format(_softMinimumFormat, this.Value, combined ? CombinedMinMax : SoftMinimum.ToString(CultureInfo.InvariantCulture)));
      }
      else if (!SoftInvalid)
      {
        SetTooltipText(null);
      }

      // Repaints so OnPaint adds or removes the red border.
      this.Refresh();
    }

    private void SetTooltipText(string text)
    {
      _tooltip?.SetToolTip(this, text);
    }

    private string _softMinimumFormat;
    private string _softMaximumFormat;

    public void SetSoftLimitFormats(ToolTipWrapper tooltip, string min, string max)
    {
      // The minimum format is stored before the maximum is checked, so an invalid maximum format
      // throws after the minimum one has taken effect.
      SetFormat(tooltip, min, out _softMinimumFormat);
      SetFormat(tooltip ,max, out _softMaximumFormat);
    }

    private void SetFormat( ToolTipWrapper toolTip, string fmt, out string dst )
    {
      // A null or blank format is allowed and turns off the tooltip for that side. "Value {0}
      // above {1}" passes, while "{0} only" has one match and throws.
      if ( string.IsNullOrWhiteSpace(fmt) == false )
      {
        var m = FormatRegex.Matches(fmt);
        if (m.Count != 2)
          throw new ArgumentException("The format string must contain atleased one {0} and {1} field", nameof(fmt));
      }

      // Both sides share one tooltip, and each call replaces it.
      _tooltip = toolTip;
      dst = fmt;
      SoftValidate();
    }

    protected override void OnValueChanged(EventArgs e)
    {
      SoftValidate();
      // Until the box has gained focus, changes are only soft-validated and ValueChanged is not
      // raised. Code-driven updates therefore stay silent to listeners such as
      // UserActionEventCatcher.
      if ( !_gotFocus )
        return;

      UserChanged = true;

      base.OnValueChanged(e);
    }

    private bool _mouseDown;
    private bool _entered;

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Only a press after Enter counts. While focused, _entered stays true, so every mouse
      // release selects all text again until LostFocus clears both flags.
      _mouseDown = _entered;
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      this.Select(0, Text.Length);
      _entered = true;
    }

    protected override void OnMouseUp(MouseEventArgs mevent) 
    {
      base.OnMouseUp(mevent);
      if ( _mouseDown )
        this.Select(0, Text.Length);
    }

    private bool _gotFocus;

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      _gotFocus = true;      
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      _mouseDown = false;
      _entered = false;
    }

    protected override void OnValidating(CancelEventArgs e)
    {
      // Commits the typed text into Value before the validation handlers run, so they see the
      // edited number.
      if (!e.Cancel && this.UserEdit)
        this.ValidateEditText();

      base.OnValidating(e);
    }

    protected override void OnValidated(EventArgs e)
    {
      base.OnValidated(e);
      // After validation, value changes count as code-driven again until focus returns.
      _gotFocus = false;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (SoftInvalid)
      {
        ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Red, 4, ButtonBorderStyle.Solid,
                                Color.Red, 4, ButtonBorderStyle.Solid,
                                Color.Red, 4, ButtonBorderStyle.Solid,
                                Color.Red, 4, ButtonBorderStyle.Solid);
      }
    }

    /// <summary>
    /// Uses the decimals' default formatting, unlike the invariant text used for a single limit.
    /// </summary>
    private string CombinedMinMax => $"{_softMinimum} - {_softMaximum}";
  }
}
