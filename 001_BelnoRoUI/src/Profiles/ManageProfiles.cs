using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Text;
using BelnoRo.UI.Measurements;

namespace BelnoRo.UI.Profiles
{
    /// <summary>
    /// Lists the battery profiles; a profile is added through <see cref="GenerateMeasurementProfile"/>
    /// (which refuses an empty name), edited in <see cref="EditProfile"/> and saved, or deleted after
    /// a confirmation. The list follows BatteryDB's folder watch. Opened only behind the profile licence.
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
            var add = new Button { Text = "Add...", Location = new Point(12, 324) };
            add.Click += (sender, args) => AddProfile();
            var edit = new Button { Text = "Edit...", Location = new Point(93, 324) };
            edit.Click += (sender, args) => EditSelected();
            var delete = new Button { Text = "Delete", Location = new Point(174, 324) };
            delete.Click += (sender, args) => DeleteSelected();
            var close = new Button { Text = Strings.GeneralOK, DialogResult = DialogResult.OK, Location = new Point(297, 324) };
            _lbProfiles.DoubleClick += (sender, args) => EditSelected();
            Controls.AddRange(new Control[] { _lbProfiles, add, edit, delete, close });
            CancelButton = close;
            FillList();
            BatteryDB.DBChanged += BatteryDB_DBChanged;
            FormClosed += (sender, args) => BatteryDB.DBChanged -= BatteryDB_DBChanged;
        }

        /// <summary>
        /// Raised on the folder watch's thread once a saved, renamed or deleted profile file is indexed.
        /// </summary>
        private void BatteryDB_DBChanged(int count)
        {
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(FillList));
        }

        private BatteryParameters Selected => _lbProfiles.SelectedItem as BatteryParameters;

        private void FillList()
        {
            _lbProfiles.Items.Clear();
            _lbProfiles.Items.AddRange(BatteryDB.GetAll().Cast<object>().ToArray());
        }

        private void AddProfile()
        {
            using (var form = new GenerateMeasurementProfile())
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                form.AnalysisParameters.Battery.FileSave(false, false);
            }
        }

        private void EditSelected()
        {
            var battery = Selected;
            if (battery == null)
                return;

            // The parameters' setters store clones: the edited test and charger go back into the profile.
            var parameters = new AnalysisParameters();
            parameters.SetBattery_NoChrgNoMeas(battery);
            if (battery.AvailableChargers.Any())
                parameters.Charger = battery.AvailableChargers[0];
            if (battery.AvailableMeasurements.Any())
                parameters.Measurement = battery.AvailableMeasurements[0];
            using (var form = new EditProfile(parameters, null))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }

            if (parameters.Charger != null)
                battery.AvailableChargers[0] = parameters.Charger;
            if (parameters.Measurement != null)
                battery.AvailableMeasurements[0] = parameters.Measurement;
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
