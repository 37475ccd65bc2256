/*
 * Shows a battery analysis as a row of five stages (pre-charge, waiting for the discharger,
 * discharge, cooldown, recharge), each with a picture, a label and a progress bar, above a panel
 * showing the cycle. SetAnalysisParameters picks which stages are enabled from the measurement
 * parameters and result data. SetGUIStateName then marks stages done as states arrive and animates
 * the bar of the active stage. The Enabled and Done properties keep the flags and images in step;
 * a Done flag changes a picture only when its stage is enabled and parameters are set, so enable
 * flags must be set first. OnSizeChanged scales the row height, bars and fonts from the control
 * width, and Reset returns everything to a disabled, hidden state.
 */
namespace BelnoRo.UI.Measurements {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Core.Logic;
    using Logic.StateMachine;
    using Properties;
    using Text;

    public partial class ProgressRepresentation : UserControl {

        #region Private Variables

        /// <summary>
        /// Reference layout width in pixels. Each ratio below is a length on this 2560-wide design
        /// divided by it, so sizes scale linearly with the real control width.
        /// </summary>
        private const double PanelWidth = 2560;

        private const double PanelHeight = 275;

        /// <summary>
        /// Height-to-width ratio of the reference layout, 275/2560 ≈ 0.107.
        /// </summary>
        internal const double RequiredRatio = PanelHeight / PanelWidth;

        internal const double ProgressBarWidthRatio = 230d / PanelWidth;

        internal const double ProgressBarMarginRatio = 85d / PanelWidth;

        internal const double TextSizeRatio = 15d / PanelWidth;

        /// <summary>
        /// Set together in SetAnalysisParameters and cleared in Reset. While either is null, stage
        /// labels stay hidden and the Done setters leave pictures unchanged.
        /// </summary>
        private IAnalysisParameters _parameters;

        private IResultData _resultData;

        private bool _preChargeEnabled;

        private bool _preChargeDone;

        private bool _waitForDischargerEnabled;

        private bool _waitingForDischargerDone;

        private bool _dischargeEnabled;

        private bool _dischargeDone;

        private bool _cooldownEnabled;

        private bool _cooldownDone;

        private bool _reChargeEnabled;

        private bool _reChargeDone;

        /// <summary>
        /// Last state accepted by SetGUIStateName; Reset sets it back to None.
        /// </summary>
        private GuiBatteryState _currentState = GuiBatteryState.None;

        #endregion

        public ProgressRepresentation() { this.InitializeComponent(); }

        #region Override

        protected override void OnSizeChanged(EventArgs e) {
            // Worked example for width 1280: height Math.Round(137.5) = 138, bar width 115, margin
            // Math.Round(42.5) = 42 under the default round-to-even, font 7.5.
            var height = (int)Math.Round((this.Width * RequiredRatio), 0);

            // The row height is applied only when a RowStyle has been assigned.
            if (this.RowStyle != null && (int)this.RowStyle.Height != height) { this.RowStyle.Height = height; }

            var progressBarWidth = (int)Math.Round((this.Width * ProgressBarWidthRatio), 0);
            var progressBarMargin = (int)Math.Round((this.Width * ProgressBarMarginRatio), 0);

            // Bar sizes, margins and fonts are rebuilt only when the rounded bar width changes,
            // with the first bar standing in for all five. A resize that rounds to the same bar
            // width leaves them as they are.
            if (progressBarWidth != this.preChargeProgressBar.Width) {
                this.preChargeProgressBar.Width =
                    this.waitForDischargeProgressBar.Width =
                        this.dischargingProgressBar.Width = this.cooldownProgressBar.Width = this.reChargeProgressBar.Width = progressBarWidth;

                this.preChargeProgressBar.Margin = this.waitForDischargeProgressBar.Margin
                                                       = this.dischargingProgressBar.Margin
                                                           = this.cooldownProgressBar.Margin
                                                               = this.reChargeProgressBar.Margin = new Padding(progressBarMargin, 0, 0, 0);

                // Font size is 15/2560 of the width but at least 5 points, so at 640 wide the raw
                // 3.75 becomes 5. Labels are regular below 7.5 points and bold from 7.5 up, so
                // 1280 wide gives 7.5 bold.
                var fontSize = Math.Max(Math.Max((float)Math.Round((this.Width * TextSizeRatio), 2), 5), 0.1F);

                this.preChargeLabel.Font
                    = this.waitForDischargeLabel.Font
                        = this.dischargingLabel.Font
                            = this.cooldownLabel.Font
                                = this.reChargeLabel.Font = new Font(this.preChargeLabel.Font.FontFamily,
                                                                     fontSize,
                                                                     fontSize < 7.5F ? FontStyle.Regular : FontStyle.Bold);
            }

            base.OnSizeChanged(e);
            // Invalidate(true) followed by Update repaints this control and its children
            // immediately, so the rescaled layout shows at once.
            this.Invalidate(true);
            this.Update();
        }

        #endregion

        #region Public Methods

        internal void Reset() {
            this._currentState = GuiBatteryState.None;

            this._parameters = null;
            this._resultData = null;
            // The assignments chain right to left, so ReChargeEnabled is cleared before
            // CooldownEnabled, whose setter re-applies the recharge flag. Parameters are already
            // null here, so every setter hides its label and no Done setter changes a picture.
            // Every stage is left on its disabled image.
            this.CooldownEnabled = this.ReChargeEnabled = false;
            this.DischargeEnabled = this.CooldownEnabled;
            this.WaitingForDischargerEnabled = this.DischargeEnabled;
            this.PreChargeEnabled = this.WaitingForDischargerEnabled;
            this.CooldownDone = this.ReChargeDone = false;
            this.DischargeDone = this.CooldownDone;
            this.WaitingForDischargerDone = this.DischargeDone;
            this.PreChargeDone = this.WaitingForDischargerDone;
            // All bars start hidden; SetProgressBar shows only the bar of the active stage again.
            this.preChargeProgressBar
                .Visible = this.waitForDischargeProgressBar
                    .Visible = this.dischargingProgressBar
                        .Visible = this.cooldownProgressBar.Visible = this.reChargeProgressBar.Visible = false;

            this.cycleRepresentationPanel.Reset();
        }

        internal void SetAnalysisParameters(IAnalysisParameters analysisParameters, IResultData resultData) {
            this.SuspendLayout();

            // Passing the same non-null parameter object again redraws nothing and ignores the new
            // resultData. A different or null object clears the control first, and a null object
            // leaves it cleared.
            if (analysisParameters == null || analysisParameters != this._parameters) { this.Reset(); }
            else {
                this.ResumeLayout();
                return;
            }

            if (analysisParameters != null) {
                // These are stored before the Enabled setters run, because those setters show
                // labels only when both are present. resultData is dereferenced below, so it must
                // not be null here.
                this._parameters = analysisParameters;
                this._resultData = resultData;
                var parameters = analysisParameters.MeasurementParams;
                this.PreChargeEnabled = parameters.MustPreCharge;
                // Waiting for the discharger and discharging are enabled as a pair, both from
                // MustDischarge.
                this.WaitingForDischargerEnabled = this.DischargeEnabled = parameters.MustDischarge;
                // Example: TimesRepeatAnalysis 3, AnalysisCount 1 and MustReCharge false enable
                // cooldown, because more analyses follow, and disable recharge. With count 3 and
                // MustReCharge true both are enabled, and setting cooldown first lets the later
                // ReChargeEnabled light the connector between them.
                this.CooldownEnabled = parameters.MustReCharge || (parameters.TimesRepeatAnalysis > resultData.AnalysisCount);
                this.ReChargeEnabled = parameters.MustReCharge && parameters.TimesRepeatAnalysis == resultData.AnalysisCount
                                       && (this._currentState != GuiBatteryState.Starting)
                                       && (this._currentState != GuiBatteryState.AnalysisComplete);

                this.cycleRepresentationPanel.SetCycleInformation(resultData.AnalysisCount, parameters.TimesRepeatAnalysis);
            }

            if (this._currentState != GuiBatteryState.None && this._currentState != GuiBatteryState.Starting) {
                this.SetGUIStateName(this._currentState);
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Reads _parameters, so SetAnalysisParameters must have stored them first.
        /// </summary>
        internal void SetCycleCount(int currentCycle) { this.cycleRepresentationPanel.SetCycleInformation(currentCycle, this._parameters.MeasurementParams.TimesRepeatAnalysis); }

        internal void SetGUIStateName(GuiBatteryState state) {
            // These two states are dropped without being stored, so the display keeps showing the
            // stage reached before them.
            if (state == GuiBatteryState.StoppingDevice || state == GuiBatteryState.Error) { return; }

            this._currentState = state;

            // The state is remembered even before parameters arrive, but nothing is drawn until
            // both the parameter and result objects exist.
            if (this._parameters == null || this._resultData == null) { return; }

            // runningCycle means more cycles follow. In every cycle a stage counts as done once
            // the state is past it, up to AnalysisComplete, the last state of an analysis.
            var runningCycle = this._resultData.AnalysisCount < this._parameters.MeasurementParams.TimesRepeatAnalysis;
            var lastCycle = this._resultData.AnalysisCount == this._parameters.MeasurementParams.TimesRepeatAnalysis;

            // Each disjunction reduces to state <= AnalysisComplete. A stage is therefore done for
            // any state ordered after it, up to AnalysisComplete, which relies on the declared
            // order of GuiBatteryState values.
            this.PreChargeDone = (state > GuiBatteryState.PreCharging && (state <= GuiBatteryState.AnalysisComplete && runningCycle || state <= GuiBatteryState.AnalysisComplete && !runningCycle));
            // Only the bar of the stage matching the current state is shown and animated.
            SetProgressBar(this.preChargeProgressBar, state == GuiBatteryState.PreCharging);

            this.WaitingForDischargerDone = (state > GuiBatteryState.WaitingForDischarge && (state <= GuiBatteryState.AnalysisComplete && runningCycle || state <= GuiBatteryState.AnalysisComplete && !runningCycle));
            SetProgressBar(this.waitForDischargeProgressBar, state == GuiBatteryState.WaitingForDischarge);

            this.DischargeDone = (state > GuiBatteryState.Discharging && (state <= GuiBatteryState.AnalysisComplete && runningCycle || state <= GuiBatteryState.AnalysisComplete && !runningCycle));
            SetProgressBar(this.dischargingProgressBar, state == GuiBatteryState.Discharging);

            // The cooldown bar covers two states: the delay before recharge and the delay before
            // pre-charge.
            SetProgressBar(this.cooldownProgressBar, state == GuiBatteryState.DelayBeforeRecharge || state == GuiBatteryState.DelayBeforePrecharge);

            // This can be true only on the final cycle, once the state is past both cooldown
            // states and no later than AnalysisComplete.
            this.CooldownDone = state > GuiBatteryState.DelayBeforeRecharge && state > GuiBatteryState.DelayBeforePrecharge && !runningCycle
                                && (state < GuiBatteryState.AnalysisComplete && runningCycle ||
                                    state <= GuiBatteryState.AnalysisComplete && !runningCycle);
            SetProgressBar(this.reChargeProgressBar, state == GuiBatteryState.ReCharging);

            // Recharge is offered only on the final analysis with MustReCharge set, and not during
            // the delay before pre-charge. It is set before ReChargeDone because that setter
            // changes the picture only when recharge is enabled.
            this.ReChargeEnabled = lastCycle && this._parameters.MeasurementParams.MustReCharge && state != GuiBatteryState.DelayBeforePrecharge;

            // In a running cycle recharge counts as done strictly before AnalysisComplete; on the
            // last cycle AnalysisComplete itself also counts.
            this.ReChargeDone = (state > GuiBatteryState.ReCharging && (state < GuiBatteryState.AnalysisComplete && runningCycle ||
                                                                        state <= GuiBatteryState.AnalysisComplete && !runningCycle));

            // The cycle panel gets the current count on every state change, then the state itself.
            if (this._resultData != null) { this.SetCycleCount(this._resultData.AnalysisCount); }

            this.cycleRepresentationPanel.SetGuiState(state);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The active bar is shown as a marquee at speed 40. An inactive bar is hidden and set to
        /// Continuous, and speed 0 stops its marquee animation.
        /// </summary>
        private static void SetProgressBar(ProgressBar progressBar, bool enabled) {
            progressBar.Visible = enabled;
            progressBar.Style = enabled ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            progressBar.MarqueeAnimationSpeed = enabled ? 40 : 0;
            progressBar.Invalidate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The Enabled setters swap the stage picture and the connector after it between enabled
        /// and disabled images and pick the label text. They show the label only once parameters
        /// and result data are both set.
        /// </summary>
        public bool PreChargeEnabled {
            get { return this._preChargeEnabled; }
            set {
                this._preChargeEnabled = value;
                this.preChargePicture.Image = value ? Resources.ChargeEnabled : Resources.ChargeDisabled;
                this.preChargeToWaitForDischargePicture.Image = value ? Resources.StepEnabled : Resources.StepDisabled;
                this.preChargeLabel.Text = value ? Strings.PreChargeEnabled : Strings.PreChargeDisabled;
                this.preChargeLabel.Visible = this._resultData != null && this._parameters != null;
            }
        }

        /// <summary>
        /// The Done setters always store the flag, but switch between the done and enabled images
        /// only when the stage is enabled and parameters exist. A disabled stage keeps its disabled
        /// image.
        /// </summary>
        public bool PreChargeDone {
            get { return this._preChargeDone; }
            set {
                this._preChargeDone = value;

                if (!this._preChargeEnabled || this._parameters == null) { return; }

                this.preChargePicture.Image = value ? Resources.ChargeDone : Resources.ChargeEnabled;
            }
        }

        public bool WaitingForDischargerEnabled {
            get { return this._waitForDischargerEnabled; }
            set {
                this._waitForDischargerEnabled = value;
                this.waitForDischargePicture.Image = value ? Resources.WaitEnabled : Resources.WaitDisabled;
                this.waitForDischargeToDischargePicture.Image = value ? Resources.StepEnabled : Resources.StepDisabled;
                this.waitForDischargeLabel.Text = value ? Strings.WaitForDischargeEnabled : Strings.WaitForDischargeDisabled;
                this.waitForDischargeLabel.Visible = this._resultData != null && this._parameters != null;
            }
        }

        public bool WaitingForDischargerDone {
            get { return this._waitingForDischargerDone; }
            set {
                this._waitingForDischargerDone = value;

                if (!this._waitForDischargerEnabled || this._parameters == null) { return; }

                this.waitForDischargePicture.Image = value ? Resources.WaitDone : Resources.WaitEnabled;
            }
        }

        public bool DischargeEnabled {
            get { return this._dischargeEnabled; }
            set {
                this._dischargeEnabled = value;
                this.dischargingPicture.Image = value ? Resources.DischargeEnabled : Resources.DischargeDisabled;
                this.dischargeToCooldownPicture.Image = value ? Resources.StepEnabled : Resources.StepDisabled;
                this.dischargingLabel.Text = value ? Strings.DischargeEnabled : Strings.DischargeDisabled;
                this.dischargingLabel.Visible = this._resultData != null && this._parameters != null;
            }
        }

        public bool DischargeDone {
            get { return this._dischargeDone; }
            set {
                this._dischargeDone = value;

                if (!this._dischargeEnabled || this._parameters == null) { return; }

                this.dischargingPicture.Image = value ? Resources.DischargeDone : Resources.DischargeEnabled;
            }
        }

        public bool CooldownEnabled {
            get { return this._cooldownEnabled; }
            set {
                this._cooldownEnabled = value;
                this.cooldownPicture.Image = value ? Resources.WaitEnabled : Resources.WaitDisabled;
                this.cooldownLabel.Text = value ? Strings.CooldownEnabled : Strings.CooldownDisabled;
                this.cooldownLabel.Visible = this._resultData != null && this._parameters != null;
                // Cooldown has no outgoing connector of its own. Re-running the ReChargeEnabled
                // setter with the stored flag redraws the cooldown-to-recharge connector, which
                // depends on both flags.
                this.ReChargeEnabled = this._reChargeEnabled;
            }
        }

        public bool CooldownDone {
            get { return this._cooldownDone; }
            set {
                this._cooldownDone = value;

                if (!this._cooldownEnabled || this._parameters == null) { return; }

                this.cooldownPicture.Image = value ? Resources.WaitDone : Resources.WaitEnabled;
            }
        }

        public bool ReChargeEnabled {
            get { return this._reChargeEnabled; }
            set {
                this._reChargeEnabled = value;
                // This connector is lit only when both cooldown and recharge are enabled.
                this.cooldownToReChargePicture.Image = (this._reChargeEnabled && this._cooldownEnabled) ? Resources.StepEnabled : Resources.StepDisabled;
                this.reChargePicture.Image = value ? Resources.ChargeEnabled : Resources.ChargeDisabled;
                this.reChargeLabel.Text = value ? Strings.ReChargeEnabled : Strings.ReChargeDisabled;
                this.reChargeLabel.Visible = this._resultData != null && this._parameters != null;
            }
        }

        public bool ReChargeDone {
            get { return this._reChargeDone; }
            set {
                this._reChargeDone = value;

                if (!this._reChargeEnabled || this._parameters == null) { return; }

                this.reChargePicture.Image = value ? Resources.ChargeDone : Resources.ChargeEnabled;
            }
        }

        /// <summary>
        /// Row whose Height OnSizeChanged keeps at Width × RequiredRatio, once a row has been
        /// assigned.
        /// </summary>
        public RowStyle RowStyle { get; set; }

        #endregion
    }
}
