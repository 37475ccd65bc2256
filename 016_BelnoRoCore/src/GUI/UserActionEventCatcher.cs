/*
 * Reports user input by walking a control tree and subscribing to the change or click events of
 * number boxes, text boxes, buttons, combo boxes and check boxes. Each event is forwarded to a
 * single callback. Hooked controls are recorded so Dispose can unsubscribe them through the same
 * type switch, so both switches must list the same types and events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI
{
  public class UserActionEventCatcher : IDisposable
  {
    /// <summary>
    /// Receives the control, an event name, the control's Name, its value as text and a display
    /// string.
    /// </summary>
    private readonly Action<Control, string, string, string, string> _actionCallback;

    /// <summary>
    /// Keeps track of hooked controls, Clear() when disposing UserActionEventCatcher
    /// </summary>
    private readonly List<Control> _userControls = new List<Control>();

    public UserActionEventCatcher(Action<Control, string, string, string, string> action)
    {
      _actionCallback = action;
    }

    public void Hook(Control mainControl)
    {
      HookControls(mainControl);
    }

    private void HookControls(Control control)
    {
      // Case order matters: a derived control takes the first matching case, so NumericUpDownEx is
      // handled as NumericUpDown. Matched controls are not searched further, so their child
      // controls are not hooked.
      switch (control)
      {
        case NumericUpDown num:
          // Calling Hook twice on one tree adds duplicate entries and subscriptions. Dispose
          // removes one subscription per entry, so the two still balance.
          _userControls.Add(num);
          num.ValueChanged += NumOnValueChanged;
          break;

        case TextBox txt:
          _userControls.Add(txt);
          txt.TextChanged += TxtOnTextChanged;
          break;

        case Button bt:
          _userControls.Add(bt);
          bt.Click += BtOnClick;
          break;

        case ComboBox comb:
          _userControls.Add(comb);
          comb.SelectedValueChanged += CombOnSelectedValueChanged;
          // Both events go to one handler, so each one raised by a selection change produces its
          // own callback.
          comb.SelectedIndexChanged += CombOnSelectedValueChanged;
          break;

        case CheckBox cbox:
          _userControls.Add(cbox);
          cbox.CheckedChanged += CboxOnCheckedChanged;
          break;

        default:
          if (control.Controls.Count > 0)
            control.Controls.Cast<Control>().ToList().ForEach(HookControls);
          break;
      }
    }

    private void NumOnValueChanged(object sender, EventArgs eventArgs)
    {
      var num = sender as NumericUpDown;
      if (num == null)
        return;
      _actionCallback?.Invoke(
        sender as Control, "ValueChanged", num.Name,
        num.Value.ToString(CultureInfo.InvariantCulture), num.Name + ": " + num.Value.ToString(CultureInfo.InvariantCulture)
      );
    }

    private void TxtOnTextChanged(object sender, EventArgs eventArgs)
    {
      var txt = sender as TextBox;
      if (txt == null)
        return;
      _actionCallback?.Invoke(sender as Control, "TextChanged", txt.Name, txt.Text, txt.Name + ": " + txt.Text);
    }

    private void BtOnClick(object sender, EventArgs eventArgs)
    {
      var bt = sender as Button;
      if (bt == null)
        return;
      // The display string uses the button's Text, not its Name.
      _actionCallback?.Invoke(sender as Control, "Clicked", bt.Name, bt.Text, bt.Text + " (Clicked)");
    }

    private void CombOnSelectedValueChanged(object sender, EventArgs eventArgs)
    {
      var comb = sender as ComboBox;
      if (comb == null)
        return;
      // Falls back to SelectedText when no item is selected.
      _actionCallback?.Invoke(
        sender as Control, "SelectedValueChanged", comb.Name, comb.SelectedItem?.ToString() ?? comb.SelectedText,
        comb.Name + ": " + (comb.SelectedItem?.ToString() ?? comb.SelectedText)
      );
    }

    private void CboxOnCheckedChanged(object sender, EventArgs eventArgs)
    {
      var cbox = sender as CheckBox;
      if (cbox == null)
        return;
      _actionCallback?.Invoke(
        sender as Control, "CheckedChanged", cbox.Name, $"{cbox.Text} ({cbox.CheckState})",
        $"{cbox.Text} ({cbox.CheckState})"
      );
    }

    public void Unhook()
    {
    }

    public void Dispose()
    {
      foreach (var ctrl in _userControls)
      {
        switch (ctrl)
        {
          case NumericUpDown num:
            num.ValueChanged -= NumOnValueChanged;
            break;

          case TextBox txt:
            txt.TextChanged -= TxtOnTextChanged;
            break;

          case Button bt:
            bt.Click -= BtOnClick;
            break;

          case ComboBox comb:
            comb.SelectedValueChanged -= CombOnSelectedValueChanged;
            comb.SelectedIndexChanged -= CombOnSelectedValueChanged;
            break;

          case CheckBox cbox:
            cbox.CheckedChanged -= CboxOnCheckedChanged;
            break;
        }
      }

      // Clearing the list makes a second Dispose do nothing.
      _userControls.Clear();
    }
  }
}
