/*
 * Presents the outcome of a quick test for one battery slot: identification, profile, impedance
 * and internal resistance against their limits, and an overall pass or fail. The constructor reads
 * parameters and results from the slot and extracts the internal resistance before building the
 * controls. It then fills labels whose designer text serves as a format template, so each update
 * must run after InitializeComponent and only once. Closing the form stops the slot's analysis as
 * user cancelled.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Text;

namespace BelnoRo.UI.Measurements
{
    /***
     * Class display QuickTest result
     * 
     */
    internal partial class QuickTestResult : Form
    {
        private ValidatableValue _internalResistance;

        // UI's tab related to this battery slot
        private AnalysisResultTabPage _tabPage;

        private IAnalysisParameters _parameters;
        private IResultData _result;
        private IBatterySlot _slot;

        private bool _completed;


        public QuickTestResult(IBatterySlot slot, AnalysisResultTabPage tabPage)
        {
            SetVariable(slot, tabPage);
            // Needs _result and _slot, so it must follow SetVariable.
            GetInternalResistanceData();
            this.BeginIgnoreDPI();
            InitializeComponent();

            UpdateQuickTestParameters();
            UpdateMeasuredValues();
            UpdateEndResult();
        }

        private void SetVariable(IBatterySlot slot, AnalysisResultTabPage tabPage)
        {
            _parameters = slot.Parameters;
            _result = slot.Results;
            _tabPage = tabPage;
            _slot = slot;
            // A result marked invalid counts as incomplete, which OnShown reports.
            _completed = !_result.MarkInvalid;
        }

        private void GetInternalResistanceData()
        {
            DictifyCache cache = new DictifyCache();
            var data = _result.GetMeasurementData();
            // Takes the value of the first entry produced by dictifying the measurement data in
            // order; First throws when there is no entry. That one value supplies both the
            // measured resistance and its maximum.
            _internalResistance = data
                .SelectMany(md => md.Dictify(_slot, Settings.Current.GetNewSettingsHandler(), ReadMode.None, cache))
                .First().Value;
            ObjectPool.ClearList(data);
        }


        private void UpdateQuickTestParameters()
        {
            // A serial that is null, empty or only whitespace shows as "---".
            rtlbBatteryIdentification.Text = string.IsNullOrWhiteSpace(_parameters.BatterySerial)
                ? "---"
                : _parameters.BatterySerial;
            rtlbBatteryProfile.Text = _parameters.BatteryParams.ModelName;

            // Get required data
            this.rtlbMaximumImpedance.Text = Core.Utils.Format(this.rtlbMaximumImpedance.Text,
                _parameters.BatteryParams.RatedImpedance / 1000d);
            // Format reads the label's current text as the template, so a second call would format
            // already filled text.
            this.rtlbMaximumInternalResistance.Text = Core.Utils.Format(this.rtlbMaximumInternalResistance.Text,
                _internalResistance.MaxValue);
        }

        private void UpdateMeasuredValues()
        {
            // The average impedance is divided by 1000 like the rated impedance, so the measured
            // and maximum values share one scale; 18500 shows as 18.5.
            rtlbImpedanceResult.Text = Core.Utils.Format(rtlbImpedanceResult.Text, _result.GetAverageImpedance() / 1000d);
            rtlbInternalResistance.Text = Core.Utils.Format(rtlbInternalResistance.Text, _internalResistance.RawValue);
        }

        private void UpdateEndResult()
        {
            try
            {
                OverallAnalysisResults quickTestResult = OverallAnalysisResults.CreateEndResults(_slot, _parameters, _result);
                
                bool overall = quickTestResult.PassedOverall;
                rtlbImpedanceResult.ForeColor = ColorBool(quickTestResult.PassedImpedanceTest);
                // The internal resistance colour comes from the extracted value's own Valid flag,
                // not from the end results.
                rtlbInternalResistance.ForeColor = ColorBool(_internalResistance.Valid);
                lbOverallResult.ForeColor = ColorBool(overall);
                // The label text holds two alternatives split by " / "; a pass keeps the first and
                // a fail keeps the second, so "A / B" becomes "A" or "B".
                lbOverallResult.Text = lbOverallResult.Text.Split(new[] { " / " }, StringSplitOptions.None)[overall ? 0 : 1]; // kinda hacky
            }
            catch (Exception e)
            {
                // An exception is logged to the slot, and the colours and text not yet set keep
                // their designer values.
                _slot.Log(Source.MeasurementData, e);
            }
        }

        private static Color ColorBool(bool passed) => passed ? Color.Green : Color.Red;


        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The warning appears once the form is visible and quotes the profile's minimum
            // voltage and the lowest discharge voltage recorded.
            if (!_completed)
                MessageBox.Show(this,
                    Core.Utils.Format(Strings.QuickTestFailed, _parameters.BatteryParams.MinimumVoltage,
                        _result.MinDischargeVoltage), Strings.TestIncomplete, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
        }

        protected override void OnClosed(EventArgs e)
        {
            // btClose serves as both accept and cancel button, so Enter, Escape, the button and
            // the window frame all end here.
            _slot.StopAnalysis(StateExitCode.UserCancelled);
            base.OnClosed(e);
        }


        private void btSavePDF_Click(object sender, EventArgs e)
        {
            // On success the user may open the PDF at the returned path; on failure an error box
            // is shown instead.
            if (Program.MainForm.MakePDFFromTabPage(_tabPage, out string path))
            {
                if (MessageBox.Show(this, Strings.SuccessToSavePDF, Strings.SuccessToSave, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    Process.Start(path);
                }
            }
            else
            {
                MessageBox.Show(this, Strings.FailedToSavePDF, Strings.FailedToSave, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }


        private void btSaveResult_Click(object sender, EventArgs e)
        {
            Program.MainForm.SaveResult(_tabPage);
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
