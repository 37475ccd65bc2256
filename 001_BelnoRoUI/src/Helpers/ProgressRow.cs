using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.UI.Helpers
{
    /// <summary>
    /// A step text over a progress bar, driven as a progress monitor from any thread. Done (or the
    /// end of the steps or the timeout set with SetStepCount) raises <see cref="Closed"/> once.
    /// </summary>
    internal class ProgressRow : UserControl, IProgressMonitor
    {
        private readonly Label _lbStep = new Label { AutoEllipsis = true, Dock = DockStyle.Top, Height = 18 };
        private readonly ProgressBar _pbProgress = new ProgressBar { Dock = DockStyle.Top, Height = 18 };
        private System.Threading.Timer _timeoutTimer;
        private Action _progressDone;
        private int _done;

        public ProgressRow(string text)
        {
            Height = 40;
            Controls.Add(_pbProgress);
            Controls.Add(_lbStep);
            _lbStep.Text = LastStepText = text;
        }

        public event Action<object, EventArgs> Closed;

        public string LastStepText { get; private set; }

        public bool UserCanceld { get; set; }

        public bool IsDone => _done != 0;

        public void ShowMonitor()
        {
        }

        public void SetMarqueeStyle(bool enable) => this.RunOnGuiAsync(() => _pbProgress.Style = enable ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous, InvokeAction.Force);

        public void SetStepCount(int steps) => SetStepCount(steps, Timeout.Infinite, null, null);

        /// <summary>
        /// With a timeout, timeoutReached runs when it passes before the work is done; progressDone
        /// runs once the last step is reached. Either ends the monitor.
        /// </summary>
        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone)
        {
            _progressDone = progressDone;
            if (timeoutMs > 0)
            {
                _timeoutTimer = new System.Threading.Timer(state =>
                {
                    timeoutReached?.Invoke();
                    Done();
                }, null, timeoutMs, Timeout.Infinite);
            }
            this.RunOnGuiAsync(() =>
            {
                _pbProgress.Maximum = Math.Max(steps, 0);
                _pbProgress.Value = 0;
            }, InvokeAction.Force);
        }

        public void Step(string text, int offset = -1)
        {
            this.RunOnGuiAsync(() =>
            {
                SetText(text);
                _pbProgress.Value = offset < 0 ? Math.Min(_pbProgress.Value + 1, _pbProgress.Maximum) : Math.Min(offset, _pbProgress.Maximum);
                CheckProgressDone();
            }, InvokeAction.Force);
        }

        public void StartStep(string text) => this.RunOnGuiAsync(() => SetText(text), InvokeAction.Force);

        public void FinishedStep()
        {
            this.RunOnGuiAsync(() =>
            {
                _pbProgress.Value = Math.Min(_pbProgress.Value + 1, _pbProgress.Maximum);
                CheckProgressDone();
            }, InvokeAction.Force);
        }

        public void Done()
        {
            Interlocked.Exchange(ref _timeoutTimer, null)?.Dispose();
            if (Interlocked.Exchange(ref _done, 1) != 0)
                return;
            this.RunOnGuiAsync(() =>
            {
                _pbProgress.Value = _pbProgress.Maximum;
                Closed?.Invoke(this, EventArgs.Empty);
            }, InvokeAction.Force);
        }

        void IOverlayPanel.Close() => Done();

        private void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            LastStepText = text;
            _lbStep.Text = text;
        }

        private void CheckProgressDone()
        {
            if (_progressDone == null || _pbProgress.Value < _pbProgress.Maximum)
                return;
            var progressDone = _progressDone;
            _progressDone = null;
            progressDone();
            Done();
        }
    }
}
