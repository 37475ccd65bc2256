using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Base of the dialogs that start a measurement on a battery slot. A dialog closes with
    /// <see cref="Close(DialogResult, StartAction)"/>, which records what the user chose; the main
    /// form reads <see cref="StartAction"/> and <see cref="AnalysisParameters"/> once it closed.
    /// </summary>
    internal abstract class MeasurementStartForm : Form
    {
        /// <summary>
        /// Needed by the designer only.
        /// </summary>
        protected MeasurementStartForm() : this(null)
        {
        }

        protected MeasurementStartForm(IBatterySlot batterySlot)
        {
            BatterySlot = batterySlot;
        }

        public AnalysisParameters AnalysisParameters { get; set; }

        public IBatterySlot BatterySlot { get; }

        /// <summary>
        /// None until the dialog is closed through Close(DialogResult, StartAction).
        /// </summary>
        public StartAction StartAction { get; private set; }

        public bool StartClicked => StartAction.IsStartAction();
        public bool ViewClicked => StartAction == StartAction.View;
        public bool AdvancedScanClicked => StartAction == StartAction.AdvancedScan;
        public bool AdvancedParametersClicked => StartAction == StartAction.AdvancedParameters;
        public bool SimpleClicked => StartAction == StartAction.Basic;

        public abstract bool DoPreCharge { get; internal set; }
        public abstract bool DoDischarge { get; internal set; }
        public abstract bool DoReCharge { get; internal set; }
        public abstract bool MeasureChargeCurrent { get; internal set; }
        public abstract bool DoBMSTracking { get; internal set; }
        public abstract int CycleCount { get; internal set; }

        /// <summary>
        /// Closes the dialog with the given result and the action the user chose.
        /// </summary>
        public void Close(DialogResult result, StartAction action)
        {
            StartAction = action;
            DialogResult = result;
            Close();
        }
    }
}
