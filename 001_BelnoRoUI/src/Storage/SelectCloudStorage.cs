using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Logic.Services.CloudStorage;
using BelnoRo.Text;

namespace BelnoRo.UI.Storage
{
    /// <summary>
    /// Lets the user pick the storage profile to upload to; a known brand is preselected.
    /// </summary>
    internal class SelectCloudStorage : Form
    {
        private readonly ComboBox _cbProfiles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 32), Width = 260 };

        public SelectCloudStorage() : this(null)
        {
        }

        public SelectCloudStorage(string brand)
        {
            Text = Strings.UploadTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(284, 100);
            _cbProfiles.Items.AddRange(StorageDB.GetStorageProfilesNames().Cast<object>().ToArray());
            _cbProfiles.SelectedItem = brand;
            if (_cbProfiles.SelectedIndex < 0 && _cbProfiles.Items.Count > 0)
                _cbProfiles.SelectedIndex = 0;
            var ok = new Button { Text = Strings.GeneralOK, DialogResult = DialogResult.OK, Location = new Point(116, 66), Enabled = _cbProfiles.Items.Count > 0 };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(197, 66) };
            Controls.AddRange(new Control[] { new Label { Text = "Upload to:", AutoSize = true, Location = new Point(12, 12) }, _cbProfiles, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The name of the chosen storage profile.
        /// </summary>
        public string UploadProfile => _cbProfiles.SelectedItem as string;
    }
}
