using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Logic.Measurement;
using BelnoRo.Text;

namespace BelnoRo.UI.Profiles
{
    /// <summary>
    /// Enters the profile licence (user name and licence key). Only a licence that validates is
    /// stored, and only then does the dialog close with OK.
    /// </summary>
    internal class ProfileLicenseManager : Form
    {
        private readonly TextBox _tbUsername = new TextBox { Location = new Point(100, 12), Width = 240 };
        private readonly TextBox _tbLicense = new TextBox { Location = new Point(100, 40), Width = 240 };

        public ProfileLicenseManager()
        {
            Text = "Profile license manager";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(352, 128);

            var license = ProfileLicense.LoadLicense();
            _tbUsername.Text = license.Username;
            _tbLicense.Text = license.Password;
            var state = new Label { AutoSize = true, Location = new Point(12, 70), Text = license.Valid ? "A valid license is installed." : "No valid license is installed." };
            var ok = new Button { Text = Strings.GeneralOK, Location = new Point(184, 94) };
            ok.Click += (sender, args) => TryInstall();
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(265, 94) };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "User name:", AutoSize = true, Location = new Point(12, 15) }, _tbUsername,
                new Label { Text = "License key:", AutoSize = true, Location = new Point(12, 43) }, _tbLicense,
                state, ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void TryInstall()
        {
            var license = ProfileLicense.ValidateLicense(_tbUsername.Text.Trim(), _tbLicense.Text.Trim());
            if (!license.Valid)
            {
                MessageBox.Show(this, Strings.InvalidPasswordMessage, Strings.InvalidPasswordTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            license.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
