using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Text;

namespace BelnoRo.UI.Profiles
{
    /// <summary>
    /// Lists the battery profiles; a profile is edited in <see cref="EditProfile"/> and saved, or
    /// deleted after a confirmation. Opened only behind the profile licence.
    /// </summary>
    internal class ManageProfiles : Form
    {
        private readonly ListBox _lbProfiles = new ListBox { Location = new Point(12, 12), Size = new Size(360, 300) };

        public ManageProfiles()
        {
            Text = "Manage battery profiles";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(384, 360);
            var edit = new Button { Text = "Edit...", Location = new Point(12, 324) };
            edit.Click += (sender, args) => EditSelected();
            var delete = new Button { Text = "Delete", Location = new Point(93, 324) };
            delete.Click += (sender, args) => DeleteSelected();
            var close = new Button { Text = Strings.GeneralOK, DialogResult = DialogResult.OK, Location = new Point(297, 324) };
            _lbProfiles.DoubleClick += (sender, args) => EditSelected();
            Controls.AddRange(new Control[] { _lbProfiles, edit, delete, close });
            CancelButton = close;
            FillList();
        }

        private BatteryParameters Selected => _lbProfiles.SelectedItem as BatteryParameters;

        private void FillList()
        {
            _lbProfiles.Items.Clear();
            _lbProfiles.Items.AddRange(BatteryDB.GetAll().Cast<object>().ToArray());
        }

        private void EditSelected()
        {
            var battery = Selected;
            if (battery == null)
                return;

            var parameters = new AnalysisParameters();
            parameters.SetBattery_NoChrgNoMeas(battery);
            parameters.Charger = battery.AvailableChargers.FirstOrDefault();
            parameters.Measurement = battery.AvailableMeasurements.FirstOrDefault();
            using (var form = new EditProfile(parameters, null))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }

            battery.FileSave(true, false);
            FillList();
        }

        private void DeleteSelected()
        {
            var battery = Selected;
            if (battery == null || MessageBox.Show(this, battery.ToString(), Strings.Confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            Core.Utils.SetReadOnlyAttribute(battery.FullPath(), false);
            File.Delete(battery.FullPath());
            FillList();
        }
    }
}
