using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DalteVo.Firmware.LibUpdate.UI
{
    /// <summary>
    /// The progress window of an update or download when the caller hands in no monitor of its own.
    /// </summary>
    public class ProgressUI : Form, IProgressMonitor
    {
        private event Action ProgressDone;

        private readonly ProgressBar pbPleaseWait;
        private readonly Label lbUpdateText;
        private System.Threading.Timer _timeoutTimer;
        private Action _timeoutReached;

        private ProgressUI()
        {
            pbPleaseWait = new ProgressBar { Dock = DockStyle.Bottom, Step = 1 };
            lbUpdateText = new Label { Dock = DockStyle.Fill, Text = "Device Firmware Update" };
            Controls.Add(lbUpdateText);
            Controls.Add(pbPleaseWait);
            ClientSize = new System.Drawing.Size(360, 60);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Firmware Update";
        }

        public void ShowMonitor() { }

        /// <summary>
        /// Passing -1 (Timeout.Infinite) means no timeout, so no timeout callback is needed.
        /// </summary>
        public void SetStepCount(int steps) { SetStepCount(steps, Timeout.Infinite, null, null); }

        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone)
        {
            if (timeoutMs != Timeout.Infinite && timeoutReached == null)
            {
                throw new ArgumentNullException(nameof(timeoutReached), "timeoutReached cannot be null when timeoutMS is not equal to Timeout.Infinite");
            }

            ProgressDone = progressDone;
            if (timeoutMs > 0)
            {
                // This timer fires on a thread-pool thread, not on the GUI thread.
                _timeoutReached = timeoutReached;
                _timeoutTimer = new System.Threading.Timer(o => _timeoutReached?.Invoke(), null, timeoutMs, Timeout.Infinite);
            }
            // Set at once, even before the window shows, so the first steps count against it.
            this.RunOnGui<int>(() => pbPleaseWait.Maximum = Math.Max(steps, 1));
        }

        /// <summary>
        /// A negative offset advances the bar by one step; otherwise the offset is the absolute
        /// position, clamped to Maximum.
        /// </summary>
        public void Step(string text, int offset = -1)
        {
            this.RunOnGuiAsync(() =>
            {
                lbUpdateText.Text = text;
                pbPleaseWait.Value = offset < 0 ? Math.Min(pbPleaseWait.Maximum, pbPleaseWait.Value + 1) : Math.Max(0, Math.Min(pbPleaseWait.Maximum, offset));
            });
        }

        public void StartStep(string text)
        {
            this.RunOnGuiAsync(() => lbUpdateText.Text = text);
        }

        public void FinishedStep()
        {
            this.RunOnGuiAsync(() => pbPleaseWait.Value = Math.Min(pbPleaseWait.Maximum, pbPleaseWait.Value + 1));
        }

        public void Done()
        {
            // The timer stops first, so the timeout cannot fire once completion is reported.
            _timeoutTimer?.Dispose();
            _timeoutTimer = null;
            this.RunOnGuiAsync(() =>
            {
                ProgressDone?.Invoke();
                Close();
            });
        }

        public string LastStepText => lbUpdateText.Text;

        protected override CreateParams CreateParams
        {
            get
            {
                const int CP_NOCLOSE_BUTTON = 0x200;
                var cp = base.CreateParams;
                // Only Done closes the window.
                cp.ClassStyle |= CP_NOCLOSE_BUTTON;
                return cp;
            }
        }

        /// <summary>
        /// Shows the window modally without blocking the caller: over the top open form on its
        /// thread, or on a new thread of its own. Returns before the window is shown.
        /// </summary>
        public static ProgressUI CreateAsyncDialog()
        {
            var pui = new ProgressUI();
            var topForm = Application.OpenForms.Cast<Form>().LastOrDefault();
            if (topForm != null)
            {
                topForm.BeginInvoke(new Func<IWin32Window, DialogResult>(pui.ShowDialog), topForm);
                return pui;
            }
            var thread = new Thread(() => pui.ShowDialog()) { IsBackground = true, Name = "External Bootloader Thread" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return pui;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timeoutTimer?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
