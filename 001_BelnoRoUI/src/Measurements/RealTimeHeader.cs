/*
 * A header control that shows live readings (voltages, current, impedance, capacity, energy), the
 * run's identifications, the state text, the duration and the latest error-level log message. The
 * owner pushes values through the Set methods, and NaN values or the reset calls display "---".
 * ReceivedLogMessage puts a message in a closable label, and ResetLastError hides it again and
 * raises ErrorCleared. Subscribers also get ErrorCleared from the label's close button and its
 * context menu. Labels with the copy menu put their text on the clipboard.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Text;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static BelnoRo.Core.GUI.Extensions.MessageTypeExtensions;

namespace BelnoRo.UI.Measurements
{
    internal partial class RealTimeHeader : UserControl
    {
        private const string ResetValue = "---";
        /// <summary>
        /// Passed to Clipboard.SetDataObject as the retry count and delay, so a locked clipboard is
        /// tried 10 times, 50 ms apart, before the copy fails.
        /// </summary>
        private const int CopyAttempts = 10;
        private const int CopyHoldingTimeMs = 50;
        /// <summary>
        /// Type of the message on display; incoming messages ranked below it are ignored until
        /// ResetLastError lowers it to Debug.
        /// </summary>
        private MessageType _lastMessageType;

        private event EventHandler _errorCleared;

        /// <summary>
        /// Starts at MinValue so the first ResetLastError is never held back by the one-second
        /// rule.
        /// </summary>
        private DateTime _lastMessageReceived = DateTime.MinValue;

        public RealTimeHeader()
        {
            InitializeComponent();
        }

        public event EventHandler ErrorClicked
        {
            add => lbLastErrorIfAny.Click += value;
            remove => lbLastErrorIfAny.Click -= value;
        }

        /// <summary>
        /// Each handler is attached to three sources: the private event raised by ResetLastError,
        /// the clear menu item and the label's close button.
        /// </summary>
        public event EventHandler ErrorCleared
        {
            add
            {
                _errorCleared += value;
                clearMessageToolStripMenuItem.Click += value;
                lbLastErrorIfAny.CloseButtonClicked += value;
            }
            remove
            {
                _errorCleared -= value;
                clearMessageToolStripMenuItem.Click -= value;
                lbLastErrorIfAny.CloseButtonClicked -= value;
            }
        }

        public void SetStateText(string state)
        {
            rtlbCurrentAction.Text = state;
        }

        /// <summary>
        /// With parameters and set true, the four identification labels get the serials and the
        /// model and measurement names. Otherwise they show "---" and the last error is cleared as
        /// well.
        /// </summary>
        public void SetIdentifications(IAnalysisParameters parameters, bool set)
        {
            if (parameters != null && set)
            {
                rtlbBatteryIdentification.Text = parameters.BatterySerial;
                rtlbChargerIdentification.Text = parameters.ChargerSerial;

                rtlbBatteryProfile.Text = parameters.BatteryParams.ModelName;
                rtlbApplication.Text = parameters.MeasurementParams.Name;
            }
            else
            {
                rtlbBatteryIdentification.Text = ResetValue;
                rtlbChargerIdentification.Text = ResetValue;

                rtlbBatteryProfile.Text = ResetValue;
                rtlbApplication.Text = ResetValue;

                ResetLastError();
            }
        }

        public void ResetDuration()
        {
            rtlbDuration.Text = ResetValue;
        }

        internal void ResetLastError()
        {
            if (DateTime.UtcNow.Subtract(_lastMessageReceived).TotalSeconds < 1)
            {
                // Don't clear error message, less that 1 second ago a new message was received.
                return;
            }

            // Records whether a message was showing, so that ErrorCleared fires only when
            // something was actually hidden, not on every reset.
            var clearedLastError = lbLastErrorIfAny.Visible;
            lbLastErrorIfAny.Visible = false;
            lbLastErrorIfAny.Text = ResetValue;
            _lastMessageType = MessageType.Debug;

            if (clearedLastError)
            {
                _errorCleared?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetDuration(TimeSpan duration)
        {
            rtlbDuration.Text = Core.Utils.GetDurationString(duration);
        }

        public bool ReceivedLogMessage(LogMessage logEntry)
        {
            if (logEntry.Type < MessageType.Error ||
                logEntry.Type < _lastMessageType)
            {
                // Only do something if the received message is an error
                // Don't clear message with StateInformation

                // Don't overwrite an Error with an Alert etc
                return false;
            }

            _lastMessageType = logEntry.Type;
            // This timestamp keeps ResetLastError from hiding the message during the next second;
            // for example, a reset 0.4 s later is ignored.
            _lastMessageReceived = DateTime.UtcNow;

            lbLastErrorIfAny.Visible = true;
            lbLastErrorIfAny.Text = logEntry.Message;
            lbLastErrorIfAny.BackColor = logEntry.Type.GetBackColor();
            lbLastErrorIfAny.ForeColor = logEntry.Type.GetForeColor();

            return true;
        }

        /// <summary>
        /// Bottom edge of the lowest visible content, which the owner can use to size the header.
        /// For example, an error label at Y 90 with height 24 gives 114.
        /// </summary>
        public int GetHeight()
        {
            if (lbLastErrorIfAny.Visible)
            {
                return lbLastErrorIfAny.Location.Y + lbLastErrorIfAny.Size.Height;
            }

            return rtlbCurrent.Location.Y + rtlbCurrent.Size.Height;
        }

        /// <summary>
        /// Blanks only the six readings; the identifications, the duration and any error stay.
        /// </summary>
        public void Disconnected()
        {
            var reset = double.NaN;
            SetRealTimeHeader(reset, reset, reset, reset, reset, reset);
        }

        /// <summary>
        /// Full reset of readings, identifications and duration. The error is cleared through
        /// SetIdentifications and is subject to the one-second rule.
        /// </summary>
        public void ResetRealTimeHeader()
        {
            var reset = double.NaN;
            SetRealTimeHeader(reset, reset, reset, reset, reset, reset);
            SetIdentifications(null, false);
            ResetDuration();
        }

        public void SetRealTimeHeader(
            double vBatLoad,
            double vBatUnload,
            double current,
            double impedance,
            double capacity,
            double energy)
        {
            SetRealTimeHeaderLabel(rtlbVoltageLoad, vBatLoad, "[V]");
            SetRealTimeHeaderLabel(rtlbVoltageOc, vBatUnload, "[V]");
            SetRealTimeHeaderLabel(rtlbCurrent, current, "[A]");
            SetRealTimeHeaderLabel(rtlbImpedance, impedance, "[mΩ]", "{0:0}");
            SetRealTimeHeaderLabel(rtlbCapacity, capacity, "[Ah]");
            SetRealTimeHeaderLabel(rtlbEnergy, energy, "[Wh]");
        }

        /// <summary>
        /// NaN shows "---"; any other value gets two decimals and the unit, e.g. 12.345 with "[V]"
        /// gives "12.35 [V]".
        /// </summary>
        private void SetRealTimeHeaderLabel(Label label, double value, string unit)
        {
            label.Text = double.IsNaN(value) ? ResetValue : Core.Utils.Format("{0:0.00} {1}", value, unit);
        }

        /// <summary>
        /// Used for impedance, which is shown without decimals, e.g. 12.6 gives "13 [mΩ]".
        /// </summary>
        private void SetRealTimeHeaderLabel(Label label, double value, string unit, string fmt)
        {
            label.Text = double.IsNaN(value) ? ResetValue : Core.Utils.Format("{0:0} {1}", value, unit);
        }

        /// <summary>
        /// The clicked item's owning menu tells which label was right-clicked, and that label's
        /// text is copied. If the lookup hits a null, an empty string is copied instead.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string toCopy = "";
            try
            {
                var s = (sender as ToolStripItem)?.Owner as ContextMenuStrip;
                if (s != null)
                {
                    toCopy = s.SourceControl.Text;
                }
            }
            catch (NullReferenceException)
            {
                toCopy = "";
            }

            try
            {
                // Passing false does not ask for the data to stay on the clipboard after the
                // application exits. An ExternalException means every retry found the clipboard
                // locked.
                Clipboard.SetDataObject(toCopy, false, CopyAttempts, CopyHoldingTimeMs);
            }
            catch (ExternalException ex)
            { // Copy failed
                MessageBox.Show(ParentForm, Core.Utils.Format(Strings.ClipboardLockedMessage, toCopy), Strings.ClipboardLockedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Source.GUI, ex, "The clipboard is locked by another application");
            }
        }

        /// <summary>
        /// Clears through the same path as the other resets, so the one-second rule and the
        /// ErrorCleared raise apply here too.
        /// </summary>
        private void clearMessageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResetLastError();
        }
    }
}
