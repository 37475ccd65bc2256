using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Text;
using BelnoRo.UI.Measurements;

namespace BelnoRo.UI.Profiles
{
    /// <summary>
    /// Shows a measurement profile (battery, charger and test) and lets the user change it before
    /// starting: the test and the charger open in <see cref="EditTest"/> and
    /// <see cref="EditCharger"/>, the start options in the modification panel. With a battery slot
    /// that can start, "Start" closes with <see cref="StartAction.Start"/>.
    /// </summary>
    internal class EditProfile : MeasurementStartForm, IMeasurementStartForm
    {
        private readonly MeasurementModificationPanel _modificationPanel = new MeasurementModificationPanel { Location = new Point(12, 40) };

        public EditProfile(AnalysisParameters parameters, IBatterySlot batterySlot) : base(batterySlot)
        {
            AnalysisParameters = parameters;
            Text = parameters?.Battery?.ToString() ?? "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            _modificationPanel.UpdateParameters(batterySlot, parameters?.Battery, parameters?.Measurement);
            ClientSize = new Size(_modificationPanel.Right + 12, _modificationPanel.Bottom + 48);

            var top = _modificationPanel.Bottom + 12;
            var editTest = new Button { Text = "Test...", Location = new Point(12, top), Enabled = parameters?.Measurement != null };
            editTest.Click += (sender, args) => new EditTest(parameters.Measurement, parameters.Battery, BatterySlot).ShowDialog(this);
            var editCharger = new Button { Text = "Charger...", Location = new Point(93, top), Enabled = parameters?.Charger != null };
            editCharger.Click += (sender, args) => new EditCharger(parameters.Charger, parameters.Battery, BatterySlot).ShowDialog(this);
            var start = new Button { Text = "Start", Location = new Point(ClientSize.Width - 168, top), Visible = batterySlot?.AllowedCommands?.CanStartAnalysis == true };
            start.Click += (sender, args) => Close(DialogResult.OK, StartAction.Start);
            var close = new Button { Text = Strings.GeneralOK, Location = new Point(ClientSize.Width - 87, top) };
            close.Click += (sender, args) => Close(DialogResult.OK, StartAction.None);
            Controls.AddRange(new Control[] { new Label { Text = Text, AutoSize = true, Location = new Point(12, 12) }, _modificationPanel, editTest, editCharger, start, close });
        }

        public void ChangeMeasurementParameters(MeasurementParameters parms)
        {
            _modificationPanel.ChangeMeasurementParameters(parms);
        }

        public override bool DoPreCharge
        {
            get { return _modificationPanel.DoPreCharge; }
            internal set { _modificationPanel.DoPreCharge = value; }
        }
        public override bool DoDischarge
        {
            get { return _modificationPanel.DoDischarge; }
            internal set { _modificationPanel.DoDischarge = value; }
        }
        public override bool DoReCharge
        {
            get { return _modificationPanel.DoReCharge; }
            internal set { _modificationPanel.DoReCharge = value; }
        }
        public override bool MeasureChargeCurrent
        {
            get { return _modificationPanel.MeasureChargeCurrent; }
            internal set { _modificationPanel.MeasureChargeCurrent = value; }
        }
        public override bool DoBMSTracking
        {
            get { return _modificationPanel.DoBMSTracking; }
            internal set { _modificationPanel.DoBMSTracking = value; }
        }
        public override int CycleCount
        {
            get { return _modificationPanel.CycleCount; }
            internal set { _modificationPanel.CycleCount = value; }
        }
    }
}
