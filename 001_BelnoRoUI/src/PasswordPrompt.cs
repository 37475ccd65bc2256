using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Text;

namespace BelnoRo.UI
{
    /// <summary>
    /// Asks for a password; the caller compares <see cref="Password"/> after an OK.
    /// </summary>
    internal class PasswordPrompt : Form
    {
        private readonly TextBox _tbPassword = new TextBox { UseSystemPasswordChar = true, Width = 220, Location = new Point(12, 32) };

        public PasswordPrompt()
        {
            Text = "Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(246, 100);
            var ok = new Button { Text = Strings.GeneralOK, DialogResult = DialogResult.OK, Location = new Point(76, 66) };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(157, 66) };
            Controls.AddRange(new Control[] { new Label { Text = "Password:", AutoSize = true, Location = new Point(12, 12) }, _tbPassword, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Password => _tbPassword.Text;
    }
}
