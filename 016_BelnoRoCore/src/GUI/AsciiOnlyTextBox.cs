/*
 * Validates the text box when it loses focus. It rejects any character outside printable ASCII
 * (32–126), can reject blank text, and then runs a check supplied by the caller. A failure cancels
 * the Validating event so focus stays in the box, and the reason appears in ErrorDisplay if one is
 * set, otherwise in a message box. Passing text clears ErrorDisplay.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Text;

namespace BelnoRo.Core.GUI
{
  public class AsciiOnlyTextBox : TextBox
  {
    [Browsable(false)]
    public Label ErrorDisplay { get; set; }

    public bool AllowEmpty { get; set; } = true;

    /// <summary>
    /// Called only after the character and blank checks pass. Returns an error message, or null or
    /// whitespace to accept the text.
    /// </summary>
    public Func<string, string> LogicValidator;

    protected override void OnValidating(CancelEventArgs e)
    {
      if (IsInvalidText())
        e.Cancel = true;
      else if (ErrorDisplay != null)
        ErrorDisplay.Text = "";

      base.OnValidating(e);
    }

    private bool IsInvalidText()
    {
      // Duplicates are removed, so "a\tb\t" yields a single entry, the tab.
      var invalidChars = this.Text.ToCharArray().Where((c, i) => c < 32 || c > 126)
                             .Distinct().Select(c => c).ToArray();

      bool containsInvalidChar = invalidChars.Any() || 
                                 (string.IsNullOrWhiteSpace(this.Text) && !AllowEmpty);

      string errorText = null;

      if (!containsInvalidChar)
      {
        if ( LogicValidator == null ) return false;
        errorText = LogicValidator(this.Text);
        if ( string.IsNullOrWhiteSpace(errorText) )
          return false;
      }

      var invalidString = string.Join(" - ", invalidChars.Select(c => $"{c}"));

      // A message from LogicValidator takes precedence. The built-in messages are used only when
      // the character or blank check failed.
      if ( string.IsNullOrWhiteSpace(errorText) )
        errorText = string.IsNullOrWhiteSpace(Text)
                      ? Strings.IlligalEmptyString
                      : string.Format(Strings.IlligalTextCharactersText, invalidString);

      if ( ErrorDisplay == null )
        MessageBox.Show(
          this.FindForm(), errorText, Strings.IlligalTextCharactersTitle,
          MessageBoxButtons.OK, MessageBoxIcon.Exclamation
        );
      else ErrorDisplay.Text = errorText;

      return true;
    }
  }
}
