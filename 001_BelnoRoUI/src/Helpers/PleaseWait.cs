using System;
using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text;

namespace BelnoRo.UI.Helpers
{
    /// <summary>
    /// A small modal window that shows the progress of work done on another thread. The work is
    /// usually started from its Shown event with <see cref="Arguments"/>, and ends with
    /// <see cref="Done"/>, which closes the window. All monitor calls may come from any thread.
    /// </summary>
    internal class PleaseWait : Form, IProgressMonitor
    {
        private readonly ProgressRow _progress;

        public PleaseWait(string title) : this(title, false)
        {
        }

        public PleaseWait(string title, bool canCancel)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(360, canCancel ? 96 : 64);
            _progress = new ProgressRow(title) { Location = new Point(12, 12), Width = 336 };
            // A modal window ends through its DialogResult: Mono drops Close() while another modal box disables it.
            _progress.Closed += (sender, args) => this.RunOnGuiAsync(() => { if (Modal) DialogResult = DialogResult.OK; else Close(); });
            Controls.Add(_progress);
            if (canCancel)
            {
                var cancel = new Button { Text = Strings.Cancel, Location = new Point(273, 62) };
                cancel.Click += (sender, args) =>
                {
                    _progress.UserCanceld = true;
                    Close();
                };
                Controls.Add(cancel);
            }
        }

        /// <summary>
        /// What the work started from the Shown event works on.
        /// </summary>
        public object Arguments { get; set; }

        public string LastStepText => _progress.LastStepText;

        public bool UserCanceld => _progress.UserCanceld;

        event Action<object, EventArgs> IOverlayPanel.Closed
        {
            add { _progress.Closed += value; }
            remove { _progress.Closed -= value; }
        }

        void IOverlayPanel.Close() => Done();

        public void ShowMonitor() => this.RunOnGuiAsync(() => { if (!Visible) Show(); }, InvokeAction.Force);
        public void SetMarqueeStyle(bool enable) => _progress.SetMarqueeStyle(enable);
        public void SetStepCount(int steps) => _progress.SetStepCount(steps);
        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone) => _progress.SetStepCount(steps, timeoutMs, timeoutReached, progressDone);
        public void Step(string text, int offset = -1) => _progress.Step(text, offset);
        public void StartStep(string text) => _progress.StartStep(text);
        public void FinishedStep() => _progress.FinishedStep();
        public void Done() => _progress.Done();
    }
}
