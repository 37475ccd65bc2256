/*
 * A Windows Forms progress window serves as an IProgressMonitor that cannot be cancelled. Callers
 * set a step count, optionally with a timeout, then report steps and finally call Done. Step,
 * StartStep, FinishedStep and Done do their control updates through RunOnGuiAsync, while
 * SetStepCount uses Invoke when it is called from a thread other than the form's. A one-shot
 * System.Threading.Timer runs the timeout action unless Done stops it first. Create shows the
 * window modelessly over the last open form, and CreateAsyncDialog shows it modally from a
 * separate thread.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.UI
{
    public class ProgressUI : Form, IProgressMonitor, IOverlayPanel
    {
        public event Action<object, EventArgs> Closed;
        private event Action<IProgressMonitor> Callback;
        private event Action ProgressDone;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar pbPleaseWait;
        private System.Windows.Forms.Label lbUpdateText;

        /// <summary>
        /// Both factories pass null, so Callback stays null and Closed has no handler until a
        /// caller subscribes to the public event.
        /// </summary>
        private  ProgressUI(Action<IProgressMonitor> callback, Action<object, EventArgs> closed)
        {
            InitializeComponent();
            lbUpdateText.Text = "Device Firmware Update";

            Callback = callback;
            Closed += closed;
        }

        public void ShowMonitor(){}

        public void SetMarqueeStyle(bool enable){}

        public void SetStepCount(int steps){ SetStepCount(steps, -1, null, null);}

        /// <summary>
        /// The -1 passed by the one-argument overload equals Timeout.Infinite, so it passes the
        /// null check. Any other timeout, including 0, needs a timeoutReached action or the call
        /// throws.
        /// </summary>
        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone)
        {
            if (timeoutMs != Timeout.Infinite && timeoutReached == null)
            {
                throw new ArgumentNullException("timeoutReached", "timeoutReached cannot be null when timeoutMS is not equal to Timeout.Infinite");
            }

            if (InvokeRequired)
            {
                Invoke(new Action<int, int, Action, Action>(SyncSetStepCount), steps, timeoutMs, timeoutReached, progressDone);
                return;
            }

            SyncSetStepCount(steps, timeoutMs, timeoutReached, progressDone);
        }

        private void SyncSetStepCount(int steps,int timeoutMs, Action timeoutReached, Action progressDone)
        {
            ProgressDone = progressDone;
            TrySetTimeoutTimer(timeoutMs, timeoutReached);
            SetMaximumSteps(steps);
        }

        private void TrySetTimeoutTimer(int timeoutMs, Action timeoutReached)
        {
            // Zero and negative values, including Timeout.Infinite, start no timer. A timeout of 0
            // with an action therefore passes the check above but never fires.
            if (timeoutMs <= 0)
            {
                return;
            }

            _timeoutReached = timeoutReached;
            // The callback runs on a thread-pool thread, so _timeoutReached is not called on the
            // form's thread.
            _timeoutTimer = new System.Threading.Timer(_timeoutTimer_Elapsed);
            // A due time of timeoutMs with an infinite period makes the timer fire exactly once.
            _timeoutTimer.Change(timeoutMs, Timeout.Infinite);
        }

        private void SetMaximumSteps(int maximum)
        {
            pbPleaseWait.Maximum = maximum;
        }

        private System.Threading.Timer _timeoutTimer;
        private Action _timeoutReached;

        private void _timeoutTimer_Elapsed(object sender)
        {
            if (_timeoutReached != null)
            {
                _timeoutReached();
            }
        }

        /// <summary>
        /// A negative offset adds one step, stopping at Maximum. Otherwise the bar is set to the
        /// absolute offset, clamped to Maximum. For example, with Maximum 10, offset 15 gives 10
        /// and offset 4 gives 4.
        /// </summary>
        public void Step(string status, int offset = -1)
        {
            this.RunOnGuiAsync(() =>
            {
                lbUpdateText.Text = status;

                if (offset < 0)
                {
                    if (pbPleaseWait.Value < pbPleaseWait.Maximum)
                    {
                        pbPleaseWait.Value += 1;
                    }
                    return;
                }
                
                pbPleaseWait.Value = Math.Min(pbPleaseWait.Maximum, offset);
                
            });
        }

        public void StartStep(string status)
        {
            this.RunOnGuiAsync(() =>
            {
                lbUpdateText.Text = status;
            });
        }

        public void FinishedStep()
        {
            this.RunOnGuiAsync(() =>
            {
                if (pbPleaseWait.Value < pbPleaseWait.Maximum)
                {
                    pbPleaseWait.Value += 1;
                }
            });
        }

        public void Done()
        {
            // The timer is stopped before the close is queued, so a run that finishes in time
            // cancels the pending timeout.
            StopTimeoutTimer();
            this.RunOnGuiAsync(() =>
            {
                if (ProgressDone != null)
                {
                    ProgressDone();
                }
                Close();
            });
        }

        private void StopTimeoutTimer()
        {
            if (_timeoutTimer == null)
            {
                return;
            }

            _timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _timeoutTimer.Dispose();
            _timeoutTimer = null;
        }

        /// <summary>
        /// Adding the CP_NOCLOSE_BUTTON class style removes the window's close button. Together
        /// with UserCanceld, this leaves the user no way to stop the update.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                const int CP_NOCLOSE_BUTTON = 0x200;
                var cp = base.CreateParams; 
                cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;
                return cp;
            }
        }
        
        /// <summary>
        /// Shown hands this monitor to Callback, so the work would start only once the window is
        /// visible.
        /// </summary>
        private void PleaseWait_Shown(object sender, EventArgs e)
        {
            if (Callback != null)
            {
                Callback(this);
            }
        }

        private void PleaseWait_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        public string LastStepText
        {
            get { return lbUpdateText.Text; }
        }

        /// <summary>
        /// Always false, because the window offers no cancel action.
        /// </summary>
        public bool UserCanceld
        {
            get { return false;  }
        }

        /// <summary>
        /// When the most recently opened form belongs to another thread, Create runs itself again
        /// on that thread through Invoke. The window that is returned is then created and shown
        /// there, owned by that form.
        /// </summary>
        public static ProgressUI Create()
        {
            var pui = new ProgressUI(null, null);
            var topForm = Application.OpenForms.Cast<Form>().LastOrDefault();
            if (topForm != null && topForm.InvokeRequired)
            {
                return (ProgressUI)topForm.Invoke(new Func<ProgressUI>(Create));
            }
            
            if (topForm != null)
            {
                pui.Show(topForm);
            }
            else
            {
                pui.Show();
            }
            return pui;
        }

        /// <summary>
        /// The method returns at once, before the dialog is shown. With an open form, the worker
        /// thread only queues ShowDialog(topForm) on that form's thread through BeginInvoke and
        /// then ends.
        /// </summary>
        public static ProgressUI CreateAsyncDialog()
        {
            var pui = new ProgressUI(null, null);
            var topForm = Application.OpenForms.Cast<Form>().LastOrDefault();
            
            Utils.StartGlobalThread(
                () =>
                {
                    if (topForm != null)
                    {
                        topForm.BeginInvoke(new Func<Form, DialogResult>(pui.ShowDialog), topForm);
                        return;
                    }
                    pui.ShowDialog();
                },
                "External Bootloader Thread", true, ApartmentState.MTA);
            return pui;
        }

        /// <summary>
        /// The timeout timer is disposed along with the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing && _timeoutTimer != null)
            {
                _timeoutTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout comes from the resources. The FormClosed and Shown handlers that drive Closed and
        /// Callback are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressUI));
            this.pbPleaseWait = new System.Windows.Forms.ProgressBar();
            this.lbUpdateText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbPleaseWait
            // 
            resources.ApplyResources(this.pbPleaseWait, "pbPleaseWait");
            this.pbPleaseWait.Name = "pbPleaseWait";
            this.pbPleaseWait.Step = 1;
            // 
            // lbUpdateText
            // 
            resources.ApplyResources(this.lbUpdateText, "lbUpdateText");
            this.lbUpdateText.Name = "lbUpdateText";
            // 
            // ProgressUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbUpdateText);
            this.Controls.Add(this.pbPleaseWait);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressUI";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PleaseWait_FormClosed);
            this.Shown += new System.EventHandler(this.PleaseWait_Shown);
            this.ResumeLayout(false);

        }

        #region IOverlayPanel Members


        /// <summary>
        /// The explicit IOverlayPanel member forwards to Form.Close, which raises FormClosed and
        /// with it Closed.
        /// </summary>
        void IOverlayPanel.Close()
        {
            Close();
        }


        #endregion
    }
}
