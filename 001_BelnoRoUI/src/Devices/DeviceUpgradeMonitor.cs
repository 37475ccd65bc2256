/*
 * Shows the progress of a device upgrade, and lets any thread report to it through
 * IProgressMonitor. The constructor fills the device labels, puts the product name into the title
 * and warning templates, and subscribes to device renames. Once the window is first shown, it
 * hands itself to the caller's callback. Each progress call is moved to the UI thread, where it
 * updates the status label and the progress bar. Done closes the form. FormClosed then
 * unsubscribes and raises Closed.
 */
namespace BelnoRo.UI.Devices
{
    using System;
    using BelnoRo.Core;
    using BelnoRo.Core.Devices;
    using BelnoRo.Core.GUI.Extensions;
    using BelnoRo.Core.Logging;
    using System.Windows.Forms;

    internal partial class DeviceUpgradeMonitor : Form, IProgressMonitor, IOverlayPanel
    {
        /// <summary>
        /// Kept so that FormClosed can remove the NameChanged handler from the same device.
        /// </summary>
        private readonly IDevice _device;

        public DeviceUpgradeMonitor(IDevice device, Action<IProgressMonitor> callback, Action<object, EventArgs> closed)
        {
            FormExtensions.BeginIgnoreDPI(this);
            InitializeComponent();
            SetDeviceLabels(device);

            // Text and lbWarning.Text hold resource strings loaded by InitializeComponent and are
            // used as format templates, so this must come after InitializeComponent.
            Text = Utils.Format(Text, new object[] { device.DeviceInfo.DriverInfo.ProductName });
            lbWarning.Text = Utils.Format(lbWarning.Text, new object[] { device.DeviceInfo.DriverInfo.ProductName });
            lbStatusMessage.Text = "";

            _device = device;
            // Keeps the location label in step with renames. The handler is removed in FormClosed,
            // so the device no longer refers to the closed form.
            _device.NameChanged += device_NameChanged;

            Callback += callback;
            Closed += closed;
        }

        public void ShowMonitor()
        {
        }

        public void SetMarqueeStyle(bool enable)
        {
        }

        private void SetDeviceLabels(IDevice device)
        {
            // Reuses the rename handler to set the starting location text.
            device_NameChanged(device);
            lbSerial.Text = device.DeviceInfo.SerialString;
        }

        private void device_NameChanged(IDevice device)
        {
            lbLocation.Text = device.Name;
        }

        private event Action<IProgressMonitor> Callback;
        public event Action<object, EventArgs> Closed;

        /// <summary>
        /// Shown fires after the first display, so the callback receives a monitor whose window
        /// handle exists. That allows its BeginInvoke-based methods to be called from worker
        /// threads.
        /// </summary>
        private void DeviceUpgradeMonitor_Shown(object sender, EventArgs e)
        {
            Callback?.Invoke(this);
        }

        private void DeviceUpgradeMonitor_FormClosed(object sender, FormClosedEventArgs e)
        {
            _device.NameChanged -= device_NameChanged;
            // Raised after unsubscribing. The FormClosedEventArgs is passed on as plain EventArgs.
            Closed?.Invoke(this, e);
        }

        #region IProgressMonitor Members

        public void SetStepCount(int steps)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(SetStepCount), new object[] { steps });
                return;
            }

            // Replaces the designer maximum of 70. Value is left unchanged.
            pbProgress.Maximum = steps;
        }

        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone)
        {
            throw new NotSupportedException("implement yourself...");
        }

        public void Step(string status, int offset)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, int>(SyncStep), new object[] { status, offset });
                return;
            }
            SyncStep(status, offset);
        }

        private void SyncStep(string status, int offset)
        {
            lbStatusMessage.Text = status;

            // A negative offset advances the bar by one, stopping at Maximum. Any other offset is
            // an absolute position clamped to Maximum. Example: with Maximum 70, an offset of 90
            // gives 70, and an offset of -1 at 70 leaves it at 70.
            if (offset < 0)
            {
                if (pbProgress.Value < pbProgress.Maximum)
                    pbProgress.Value++;
            }
            else
            {
                pbProgress.Value = Math.Min(offset, pbProgress.Maximum);
            }
        }

        public void StartStep(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SyncStartStep), new object[] { text });
                return;
            }

            SyncStartStep(text);
        }

        private void SyncStartStep(string text)
        {
            lbStatusMessage.Text = text;
        }

        public void FinishedStep()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(SyncFinishedStep));
                return;
            }

            SyncFinishedStep();
        }

        private void SyncFinishedStep()
        {
            if (pbProgress.Value < pbProgress.Maximum)
                pbProgress.Value++;
        }

        public void Done()
        {
            if (InvokeRequired)
            {
                // Close is queued on the UI thread, so FormClosed and the Closed event run there.
                BeginInvoke(new Action(Close));
                return;
            }

            Close();
        }

        public string LastStepText
        {
            get { return lbStatusMessage.Text; }
        }

        /// <summary>
        /// Always false, because this monitor offers no way to cancel.
        /// </summary>
        public bool UserCanceld { get { return false; } }

        #endregion

        #region Prevent Window Closing
        protected override CreateParams CreateParams
        {
            get
            {
                // 0x200 is the Win32 CS_NOCLOSE class style. It disables the title-bar close
                // button and Close on the window menu, so closing is left to Done or
                // IOverlayPanel.Close.
                const int CP_NOCLOSE_BUTTON = 0x200;
                CreateParams myCp = base.CreateParams;
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }
        #endregion

        /// <summary>
        /// The explicit interface member maps to Form.Close, so the FormClosed cleanup runs just as
        /// it does after Done.
        /// </summary>
        void IOverlayPanel.Close()
        {
            Close();
        }
    }
}
