/*
 * Shows firmware information read from a BMS or its cable through a Bootloader, lists the firmware
 * files it offers, and starts an update or a download. Once the panel gets a parent, it turns on
 * the updateInfo timer and asks for version information. Each reply passes through
 * ReceivedFirmwareInformation, which moves it onto the UI thread before filling the fields. Update
 * and Download disable the controls and run the transfer with a progress monitor from the battery
 * slot. TransferFinished then either repeats the same action or turns the controls back on and
 * polls again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;
using BelnoRo.Text;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.UI
{
    public partial class UpdateSelectionPanelUI : UserControl
    {
        /// <summary>
        /// Class style bit that CreateParams ORs in when the hosting form's close button is to be
        /// disabled.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Raised by Close; any exception thrown by its handlers is swallowed there.
        /// </summary>
        internal event EventHandler Closed;

        /// <summary>
        /// Holds the last reply that counted as changed, null included; the file list is rebuilt
        /// only when a new reply differs from it.
        /// </summary>
        private FirmwareInformation _lastInformation;

        private readonly Bootloader _bootloader;
        private readonly IBMSChannel _channel;
        private readonly BootloadDevice _targetChannel;
        private readonly IBatterySlotBase _batterySlot;
        private readonly bool _disableFormCloseButton;

        public UpdateSelectionPanelUI()
        {
            InitializeComponent();
        }

        public UpdateSelectionPanelUI(Bootloader bootloader, IBatterySlotBase batterySlot,
            BootloadDevice device,
            bool disableFormCloseButton) : this()
        {
            _channel = batterySlot.BMSChannel;

            // The cable is reached through the base channel of the slot's BMS channel.
            if (device == BootloadDevice.Cable)
            {
                _channel = _channel.BaseChannel;
            }

            _bootloader = bootloader;
            _targetChannel = device;
            _batterySlot = batterySlot;
            _disableFormCloseButton = disableFormCloseButton;

            // Must come after _targetChannel and _channel are assigned, because FormTitle switches
            // on the device and appends the channel name.
            Text = FormTitle;
            // The Download and Authenticate buttons are shown only when
            // NetworkDetector.RunningAtHome is true.
            btDownloadFirmware.Visible = btWriteAuthentication.Visible = NetworkDetector.RunningAtHome;
        }

        public override sealed string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        private string FormTitle
        {
            get
            {
                switch (_targetChannel)
                {
                    case BootloadDevice.BMS:
                        return Strings.UpdateFirmwareSelectionBms + " (" + _channel.Name + ")";

                    case BootloadDevice.Cable:
                        return Strings.UpdateFirmwareSelectionCable + " (" + _channel.Name + ")";

                    default:
                        // Construction fails for any device other than BMS or Cable, since the
                        // constructor reads this title.
                        throw new ArgumentException("_targetChannel");
                }
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // The timer and an immediate request both start here, so values show without waiting
            // for the first tick; this repeats on every parent change.
            updateInfo.Enabled = true;
            _bootloader.GetVersionInformation(_channel, ReceivedFirmwareInformation);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                if (_disableFormCloseButton)
                {
                    cp.ClassStyle |= CP_NOCLOSE_BUTTON;
                }
                return cp;
            }
        }

        /// <summary>
        /// Can be called off the UI thread by the bootloader, so it re-posts itself with
        /// BeginInvoke and touches controls only on the UI thread.
        /// </summary>
        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<object, IFirmwareInformation, ResultInformation>(ReceivedFirmwareInformation),
                    sender, info, result);
            }
            else
            {
                var firmwareInformation = (FirmwareInformation)info;
                // A null reply always counts as changed and is stored, so the next valid reply
                // rebuilds the file list.
                var firmwareChanged = firmwareInformation == null || !firmwareInformation.Equals(_lastInformation);
                if (firmwareChanged)
                {
                    _lastInformation = firmwareInformation;
                }

                if (firmwareInformation != null)
                {
                    txtVendorID.Text = firmwareInformation.VendorID.ToString("X4");
                    txtProductID.Text = firmwareInformation.ProductID.ToString("X4");
                    txtFirmwareVersion.Text = firmwareInformation.FirmwareVersion.ToString();
                    txtHardwareRevision.Text = firmwareInformation.HardwareRevision.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    txtFlashSize.Text = firmwareInformation.ApplicationSize.ToByteUnitString(false, "F0") + "/" + firmwareInformation.FlashSize.ToByteUnitString(false, "F0") + " KB";
                    // Shows application pages over total pages; for example, Pages 256 and
                    // ApplicationStartPage 16 give "240/256".
                    txtPages.Text = $"{(firmwareInformation.Pages - firmwareInformation.ApplicationStartPage)}/{firmwareInformation.Pages} ({firmwareInformation.PageSize.ToByteUnitString(false, "F0")} KB) Pages";

                    btWriteAuthentication.Enabled = !firmwareInformation.AuthenticationPresent;

                    if (firmwareChanged)
                    {
                        cbFirmwareFiles.BeginUpdate();
                        cbFirmwareFiles.Items.Clear();
                        // The list is rebuilt only on a change, so the user's selection survives
                        // the repeated polls; the last available file is preselected.
                        cbFirmwareFiles.Items.AddRange(firmwareInformation.GetAvailableFiles.ToObjects());
                        cbFirmwareFiles.SelectedItem = firmwareInformation.GetAvailableFiles.LastOrDefault();
                        cbFirmwareFiles.EndUpdate();
                    }

                    // Update and Download need at least one file and authentication present, while
                    // Authenticate is enabled only when authentication is absent.
                    btDownloadFirmware.Enabled = btUpdate.Enabled = cbFirmwareFiles.Items.Count > 0 && firmwareInformation.AuthenticationPresent;
                }
                else
                {
                    txtVendorID.Text = txtProductID.Text = txtFirmwareVersion.Text = txtHardwareRevision.Text = txtFlashSize.Text = txtPages.Text = "----";
                    cbFirmwareFiles.Items.Clear();
                    // This disables every button, Close included, and stops the timer; after that,
                    // only OnParentChanged or TransferFinished turn polling back on.
                    UpdateUI(false);
                }
            }
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btUpdate_Click(object sender, EventArgs e)
        {
            // Disables the controls and the polling timer for the length of the transfer; the
            // retry callback re-runs this handler, which reads the combo selection again.
            UpdateUI(false);
            var file = cbFirmwareFiles.SelectedItem as string;
            var progressMonitor = _batterySlot.CreateProgressMonitor(FormTitle);
            _bootloader.Update(_channel, file, progressMonitor,
                (result, info) => TransferFinished(result, info, () => btUpdate_Click(sender, e)));
        }

        private void btDownloadFirmware_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            UpdateUI(false);
            var file = saveFileDialog.FileName;
            Download(file);
        }

        private void btWriteAuthentication_Click(object sender, EventArgs e)
        {
        }

        private void UpdateUI(bool enable)
        {
            btClose.Enabled = btUpdate.Enabled = btDownloadFirmware.Enabled = btWriteAuthentication.Enabled = updateInfo.Enabled = enable;
        }

        private void Download(string file)
        {
            var progressMonitor = _batterySlot.CreateProgressMonitor(Text);
            // On Retry the same target file is downloaded again without reopening the save dialog.
            _bootloader.Download(_channel, file, progressMonitor, (result, info) => TransferFinished(result, info, () => Download(file)));
        }

        private void TransferFinished(BMSPrepeareResult result, ResultInformation info, Action restartFunction)
        {
            // Marshalled to the UI thread because the bootloader invokes the completion callback
            // itself.
            this.RunOnGuiAsync(() =>
            {
                var success = result == BMSPrepeareResult.Success;
                // Success offers only OK; a failure offers Abort, Retry and Ignore.
                var buttons = success ? MessageBoxButtons.OK : MessageBoxButtons.AbortRetryIgnore;
                var icon = success ? MessageBoxIcon.Information : MessageBoxIcon.Error;
                // Any answer but Retry turns the controls back on and requests fresh information.
                // Retry calls restartFunction and leaves the controls disabled for the new
                // attempt.
                if (MessageBox.Show(this, info.Message, info.Title, buttons, icon) != DialogResult.Retry)
                {
                    btClose.Enabled = btUpdate.Enabled = btDownloadFirmware.Enabled = btWriteAuthentication.Enabled = updateInfo.Enabled = true;
                    _bootloader.GetVersionInformation(_channel, ReceivedFirmwareInformation);
                    return;
                }

                restartFunction();
            });
        }

        private void updateInfo_Tick(object sender, EventArgs e)
        {
            // Makes up to 10 requests 10 ms apart on the UI thread. The counter runs 9 down to 0
            // across those attempts, and after a tenth false it drops to -1 and the failure is
            // reported. If _bootloader is null, the comparison is false and the loop ends with
            // nothing reported.
            var retries = 10;
            while (--retries >= 0 && _bootloader?.GetVersionInformation(_channel, ReceivedFirmwareInformation) == false)
            {
                System.Threading.Thread.Sleep(10);
            }

            if (retries < 0)
            {
                // A null info clears the fields and disables the controls in
                // ReceivedFirmwareInformation.
                ReceivedFirmwareInformation(null, null, ResultInformation.Failure("retries exceeded"));
            }
        }

        internal void Close()
        {
            try
            {
                // Stopping the timer first means no tick runs after the Closed handlers have taken
                // the panel down.
                updateInfo.Enabled = false;
                Closed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
