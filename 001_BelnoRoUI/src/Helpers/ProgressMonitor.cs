using System;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.UI.Measurements;

namespace BelnoRo.UI.Helpers
{
    public partial class ProgressMonitor : OverlayPanel, IProgressMonitor
    {
        private System.Threading.Timer _timeoutTimer;
        private Action _timeoutReached;

        /// <summary>
        ///     Occurs when the Progress Monitor closes
        /// </summary>
        public event Action<object, EventArgs> Closed;

        /// <summary>
        ///     Initializes the instance of a progress monitor.
        /// </summary>
        public ProgressMonitor()
        {
            InitializeComponent();
            // The close button stays hidden until backupTimeoutTimer ticks, which means progress
            // has stalled.
            ShowCloseButton = false;
        }

        public override void Close()
        {
            this.RunOnGuiAsync(() => { base.Close(); });
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // These fields are null until InitializeComponent assigns them, so a resize raised
            // before then must skip them.
            if (pbPleaseWait != null)
            {
                pbPleaseWait.Width = innerPanel.Width;
            }

            if (lbUpdateText != null)
            {
                lbUpdateText.Width = innerPanel.Width;
            }
        }

        /// <summary>
        ///     Shows the Progress Monitor form
        /// </summary>
        public void ShowMonitor()
        {
            // ParentControl must be assigned before this or any other method that marshals through
            // it, because each one dereferences it.
            ParentControl.RunOnGui(() => { ShowPanel(ParentControl); });
        }

        public void SetMarqueeStyle(bool enable)
        {
            ParentControl.RunOnGuiAsync(() =>
            {
                pbPleaseWait.Style = enable ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            });
        }

        /// <summary>
        ///     Sets the number of steps the UI control has to update
        /// </summary>
        public void SetStepCount(int steps)
        {
            SetStepCount(steps, -1, null, null);
        }

        /// <summary>
        ///     Sets the step count and optionally sets a timeout timer which will execute a callback when timed out.
        /// </summary>
        /// <param name="steps"></param>
        /// <param name="timeoutMs"></param>
        /// <param name="timeoutReached"></param>
        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone)
        {
            // Only -1 (Timeout.Infinite) may omit the callback. Zero and other negative values
            // still require one, even though TrySetTimeoutTimer arms no timer for them.
            if (timeoutMs != -1 && timeoutReached == null)
            {
                throw new ArgumentNullException(nameof(timeoutReached),
                    $"{nameof(timeoutReached)} cannot be null when timeoutMS is not equal to Timeout.Infinite");
            }

            ParentControl.RunOnGuiAsync(() =>
            {
                TrySetTimeoutTimer(timeoutMs, timeoutReached);
                SetMaximumSteps(steps);
            });
        }

        private void TrySetTimeoutTimer(int timeoutMS, Action timeoutReached)
        {
            // The first step gets a 5 s grace period before the close button appears. Step then
            // shortens later gaps to 2 s.
            backupTimeoutTimer.Interval = 5000;
            backupTimeoutTimer.Start();

            if (timeoutMS <= 0)
            {
                return;
            }

            _timeoutReached = timeoutReached;
            // A period of Timeout.Infinite makes this fire once. The callback runs on a
            // thread-pool thread, not the GUI thread.
            _timeoutTimer = new System.Threading.Timer(_timeoutTimer_Elapsed);
            _timeoutTimer.Change(timeoutMS, Timeout.Infinite);
        }

        private void SetMaximumSteps(int maximum)
        {
            pbPleaseWait.Maximum = maximum;
        }

        private void _timeoutTimer_Elapsed(object sender)
        {
            _timeoutReached?.Invoke();
        }

        private void backupTimeoutTimer_Tick(object sender, EventArgs e)
        {
            ShowCloseButton = true;
        }

        /// <summary>
        ///     Rotates the step bar and sets the text of the status label
        /// </summary>
        /// <param name="status"></param>
        public void Step(string status, int offset)
        {
            ParentControl.RunOnGuiAsync(() =>
            {
                // Stopping and restarting restarts the stall countdown, so the close button
                // appears only after 2 s with no Step call.
                backupTimeoutTimer.Stop();
                SetText(status);
                // A negative offset advances by one. Zero or more sets the value directly. Both
                // are capped at Maximum, so extra steps never throw.
                if (offset < 0)
                {
                    if (pbPleaseWait.Value < pbPleaseWait.Maximum)
                    {
                        pbPleaseWait.Value++;
                    }
                }
                else
                {
                    pbPleaseWait.Value = Math.Min(offset, pbPleaseWait.Maximum);
                }

                backupTimeoutTimer.Interval = 2000;
                backupTimeoutTimer.Start();
            }, InvokeAction.Force);
        }

        /// <summary>
        /// Sets the label back the specified status.  Should be called by the caller when a method 
        /// is about to start.
        /// </summary>
        /// <param name="status"></param>
        public void StartStep(string status)
        {
            ParentControl.RunOnGuiAsync(() => SetText(status),
                InvokeAction.Force);
        }

        /// <summary>
        /// Steps the progress bar to the next step.  Should be called when a step was completed.
        /// </summary>
        public void FinishedStep()
        {
            ParentControl.RunOnGuiAsync(() =>
            {
                if (pbPleaseWait.Value < pbPleaseWait.Maximum)
                {
                    pbPleaseWait.Value++;
                }
            }, InvokeAction.Force);
        }

        private void SetText(string text)
        {
            // A null or empty status keeps the previous text, so a call can advance the bar
            // without changing the label.
            if (!string.IsNullOrEmpty(text))
            {
                lbUpdateText.Text = text;
            }
        }

        /// <summary>
        ///     Closes away the progress monitor.
        /// </summary>
        public void Done()
        {
            // Both timers stop before closing, so neither the close button nor the timeout
            // callback is triggered by a monitor that is already done. The form's timer is
            // stopped on the GUI thread, as Done is called from an update's thread.
            this.RunOnGuiAsync(backupTimeoutTimer.Stop);
            StopTimeoutTimer();
            Close();
        }

        private void StopTimeoutTimer()
        {
            if (_timeoutTimer == null)
            {
                return;
            }

            // The timer is disarmed before it is disposed, and the field is cleared so a repeated
            // Done skips this.
            _timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _timeoutTimer.Dispose();
            _timeoutTimer = null;
        }

        /// <summary>
        ///     Gets the last step text.
        /// </summary>
        public string LastStepText => lbUpdateText.Text;

        public bool UserCanceld { get; }

        public object Arguments { get; set; }

        public Control ParentControl { get; set; }
    }
}
