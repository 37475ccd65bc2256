/*
 * Shows a dialog that reads firmware details from a BMS, or from its cable, through a Bootloader,
 * and starts firmware update or download transfers from it. When the form is shown, a 2-second
 * timer starts polling and one version request is sent at once. Each reply reaches
 * ReceivedFirmwareInformation, which moves onto the UI thread, fills the read-only fields and
 * rebuilds the file list only when the reply differs from _lastInformation. Update and download
 * disable all buttons and the timer. TransferFinished then either restores the form and refreshes
 * it, or on Retry runs the same operation again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Windows;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Text;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.UI
{
    public class UpdateSelectionUI : Form
    {
        /// <summary>
        /// Class-style bit OR'ed into CreateParams.ClassStyle, but only when
        /// _disableFormCloseButton is true.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Holds the last reply that was applied, so a repeated identical reply leaves the combo
        /// box and the user's selection alone.
        /// </summary>
        private FirmwareInformation _lastInformation;

        private readonly Bootloader _bootloader;
        private readonly IBMSChannel _channel;
        private readonly IBatterySlotBase _batterySlot;
        private readonly BootloadDevice _targetChannel;
        private readonly bool _disableFormCloseButton;

        private IContainer components;
        private Button btUpdate;
        private Button btClose;
        private GroupBox gbFirmwareInformation;
        private Label lbPages;
        private Label lbFlashSize;
        private Label lbHardwareRevision;
        private Label lbFirmwareVersion;
        private Label lbProductID;
        private Label lbVendorID;
        private TextBox txtPages;
        private TextBox txtFlashSize;
        private TextBox txtHardwareRevision;
        private TextBox txtFirmwareVersion;
        private TextBox txtProductID;
        private TextBox txtVendorID;
        private Label lbAvailableFirmwareFiles;
        private ComboBox cbFirmwareFiles;
        private Button btDownloadFirmware;
        private SaveFileDialog saveFileDialog;
        private Button btWriteAuthentication;
        private System.Windows.Forms.Timer updateInfo;

        public UpdateSelectionUI(Bootloader bootloader, IBatterySlotBase batterySlot, BootloadDevice device, bool disableFormCloseButton)
        {
            // Every bootloader call goes through _channel. For the Cable target it is replaced by
            // the base channel of the BMS channel.
            _channel = batterySlot.BMSChannel;
            if (device == BootloadDevice.Cable)
            {
                _channel = _channel.BaseChannel;
            }

            _bootloader = bootloader;
            _targetChannel = device;
            _batterySlot = batterySlot;
            _disableFormCloseButton = disableFormCloseButton;

            InitializeComponent();

            base.Text = FormTitle;

            // The download and write-authentication buttons are hidden unless
            // NetworkDetector.RunningAtHome is true.
            btDownloadFirmware.Visible = btWriteAuthentication.Visible = NetworkDetector.RunningAtHome;
        }

        public override sealed string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Used as the window title and as the progress monitor title for updates; any
        /// BootloadDevice other than BMS or Cable throws here.
        /// </summary>
        private string FormTitle
        {
            get
            {
                switch (_targetChannel)
                {
                    case BootloadDevice.BMS: return Strings.UpdateFirmwareSelectionBms + " (" + _channel.Name+")";
                    case BootloadDevice.Cable: return Strings.UpdateFirmwareSelectionCable + " (" + _channel.Name + ")";
                    // Only BMS and Cable have a title; any other device fails when the
                    // dialog is built.
                    default: throw new ArgumentException("_targetChannel");
                }
            }
        }

        /// <summary>
        /// The timer's first tick only comes after its 2000 ms interval, so without the direct
        /// request the fields would stay empty until then.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            updateInfo.Enabled = true; //start timer which update firmware information in a time interval

            _bootloader.GetVersionInformation(_channel, ReceivedFirmwareInformation); //update immediatly also for first time
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (_disableFormCloseButton)
                {
                    cp.ClassStyle |= CP_NOCLOSE_BUTTON;
                }
                return cp;
            }
        }

        /// <summary>
        /// Replies can arrive on another thread; in that case the call is posted to the UI thread
        /// with BeginInvoke and this invocation returns.
        /// </summary>
        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<object, IFirmwareInformation, ResultInformation>(ReceivedFirmwareInformation), sender, info, result);
                return;
            }

            // A direct cast, so a non-null IFirmwareInformation of any other type throws
            // InvalidCastException; null stays null.
            var receivedInformation = (FirmwareInformation)info;
            // A null reply counts as a change and clears _lastInformation, so the next valid reply
            // always rebuilds the file list.
            bool notEquals = receivedInformation == null || !receivedInformation.Equals(_lastInformation);
            if (notEquals) _lastInformation = receivedInformation;

            if (info != null)
            {
                txtVendorID.Text = receivedInformation.VendorID.ToString("X4");
                txtProductID.Text = receivedInformation.ProductID.ToString("X4");
                txtFirmwareVersion.Text = receivedInformation.FirmwareVersion.ToString();
                txtHardwareRevision.Text = receivedInformation.HardwareRevision.ToString(CultureInfo.InvariantCulture);
                txtFlashSize.Text = receivedInformation.ApplicationSize.ToByteUnitString(false, "F0") + "/"
                    + receivedInformation.FlashSize.ToByteUnitString(false, "F0") + " KB";
                // Shows the pages from ApplicationStartPage to the end; for example, Pages 256 and
                // ApplicationStartPage 16 give "240/256 (... KB) Pages".
                txtPages.Text = string.Format("{0}/{1} ({2} KB) Pages", (receivedInformation.Pages - receivedInformation.ApplicationStartPage),
                                              receivedInformation.Pages, receivedInformation.PageSize.ToByteUnitString(false, "F0"));

                btWriteAuthentication.Enabled = !receivedInformation.AuthenticationPresent; //overwrite with valid data

                if (notEquals)
                {
                    cbFirmwareFiles.BeginUpdate();
                    cbFirmwareFiles.Items.Clear();
                    cbFirmwareFiles.Items.AddRange(receivedInformation.GetAvailableFiles.ToObjects());
                    // Preselects the last file that GetAvailableFiles lists.
                    cbFirmwareFiles.SelectedItem = receivedInformation.GetAvailableFiles.LastOrDefault();
                    cbFirmwareFiles.EndUpdate();
                }

                // Update and download need at least one file and authentication present, while
                // write-authentication (above) needs it absent, so the two groups are never
                // enabled together by this method.
                btDownloadFirmware.Enabled = btUpdate.Enabled = cbFirmwareFiles.Items.Count > 0 && receivedInformation.AuthenticationPresent;
            }
            else
            {
                // No reply: the fields show dashes, the list is emptied and the three action
                // buttons are disabled; btClose is left as it was.
                txtVendorID.Text = txtProductID.Text = txtFirmwareVersion.Text = txtHardwareRevision.Text = 
                    txtFlashSize.Text = txtPages.Text = "----";

                cbFirmwareFiles.Items.Clear();

                btDownloadFirmware.Enabled = btWriteAuthentication.Enabled = btUpdate.Enabled = false;
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The retry closure re-runs this handler, so a retry reads the combo box selection again
        /// and creates a new progress monitor.
        /// </summary>
        private void btUpdate_Click(object sender, EventArgs e)
        {
            UpdateUI(false);

            // Null when nothing is selected.
            var selectedFile = cbFirmwareFiles.SelectedItem as string;
            var monitor = _batterySlot.CreateProgressMonitor(FormTitle);
            _bootloader.Update(_channel, selectedFile, monitor, (result, info) => TransferFinished(result, info, () => btUpdate_Click(sender, e)));
        }

        private void btDownloadFirmware_Click(object sender, EventArgs e)
        {
            // Cancelling the save dialog returns before anything is disabled.
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK) return;

            UpdateUI(false);

            var selectedFile = saveFileDialog.FileName;
            DownloadFile(selectedFile);
        }

        private void btWriteAuthentication_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Passing true enables every button whatever the file or authentication state.
        /// TransferFinished therefore requests fresh information right after, so
        /// ReceivedFirmwareInformation can apply those rules again.
        /// </summary>
        private void UpdateUI(bool enable)
        {
            btUpdate.Enabled = btDownloadFirmware.Enabled = 
                btWriteAuthentication.Enabled = updateInfo.Enabled = enable;

            btClose.Enabled = enable;
        }

        /// <summary>
        /// RunOnGuiAsync moves to the UI thread. On success the box offers OK; on failure it offers
        /// Retry/Cancel.
        /// </summary>
        private void TransferFinished(BMSPrepeareResult result, ResultInformation info, Action restartFunction)
        {
            this.RunOnGuiAsync(() =>
            {
                bool noErrors = result == BMSPrepeareResult.Success;

                var buttons = noErrors ? MessageBoxButtons.OK : MessageBoxButtons.RetryCancel;
                var icon = noErrors ? MessageBoxIcon.Information : MessageBoxIcon.Error;

                //present user with error message, and allow him option to either only write error states to console (pressing ok)
                //or initiate a rewrite process (pressing retry)
                var userResult = MessageBox.Show(this, info.Message, info.Title, buttons, icon);

                // OK, Cancel or closing the box all restore the form. Retry calls restartFunction,
                // which disables the UI again, starts a new transfer and ends up here once more.
                if (userResult != DialogResult.Retry)
                {
                    UpdateUI(true);
                    _bootloader.GetVersionInformation(_channel, ReceivedFirmwareInformation); //update immediatly
                    return;
                }

                restartFunction();
            });
        }

        /// <summary>
        /// Makes up to 10 request attempts on the UI thread. The loop runs with attempts 9 down to
        /// 0, and each false return sleeps 10 ms, so a full failure blocks for about 100 ms. It
        /// then leaves attempts at -1 and reports a null reply, which blanks the fields.
        /// </summary>
        private void updateInfo_Tick(object sender, EventArgs e)
        {
            int attempts = 10;

            while (--attempts >= 0)
            {
                if(_bootloader?.GetVersionInformation(_channel, ReceivedFirmwareInformation) == false)
                    Thread.Sleep(10);
                else break;
            }

            if (attempts < 0)
                ReceivedFirmwareInformation(null, null, ResultInformation.Failure("retries exceeded"));
        }

        /// <summary>
        /// The timer is stopped even if a handler set e.Cancel, so a form that stays open stops
        /// polling until UpdateUI(true) runs; any exception from disabling it is swallowed.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            //avoid the case that the unit is updated, the timer is disabled and the get GetVersionInformation is interrupted by disable here
            try
            {
                updateInfo.Enabled = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The retry closure writes to the same path again without reopening the save dialog. The
        /// monitor title comes from Text, which the constructor set to FormTitle.
        /// </summary>
        private void DownloadFile(string file)
        {
            var monitor = _batterySlot.CreateProgressMonitor(Text);
            _bootloader.Download(_channel, file, monitor, (result, info) => TransferFinished(result, info, () => DownloadFile(file)));
        }

        /// <summary>
        /// components owns the polling timer, so disposing the form also disposes the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from resources and sets the timer interval to 2000 ms. It also makes
        /// btClose the CancelButton, so Escape closes the form with DialogResult.Cancel through
        /// btCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateSelectionUI));
            this.btUpdate = new Button();
            this.btClose = new Button();
            this.gbFirmwareInformation = new GroupBox();
            this.txtPages = new TextBox();
            this.txtFlashSize = new TextBox();
            this.txtHardwareRevision = new TextBox();
            this.txtFirmwareVersion = new TextBox();
            this.txtProductID = new TextBox();
            this.txtVendorID = new TextBox();
            this.lbPages = new Label();
            this.lbFlashSize = new Label();
            this.lbHardwareRevision = new Label();
            this.lbFirmwareVersion = new Label();
            this.lbProductID = new Label();
            this.lbVendorID = new Label();
            this.lbAvailableFirmwareFiles = new Label();
            this.cbFirmwareFiles = new ComboBox();
            this.btDownloadFirmware = new Button();
            this.saveFileDialog = new SaveFileDialog();
            this.btWriteAuthentication = new Button();
            this.updateInfo = new System.Windows.Forms.Timer(this.components);
            this.gbFirmwareInformation.SuspendLayout();
            this.SuspendLayout();
            // 
            // btUpdate
            // 
            resources.ApplyResources(this.btUpdate, "btUpdate");
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new EventHandler(this.btUpdate_Click);
            // 
            // btClose
            // 
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.DialogResult = DialogResult.Cancel;
            this.btClose.Name = "btClose";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new EventHandler(this.btCancel_Click);
            // 
            // gbFirmwareInformation
            // 
            resources.ApplyResources(this.gbFirmwareInformation, "gbFirmwareInformation");
            this.gbFirmwareInformation.Controls.Add(this.txtPages);
            this.gbFirmwareInformation.Controls.Add(this.txtFlashSize);
            this.gbFirmwareInformation.Controls.Add(this.txtHardwareRevision);
            this.gbFirmwareInformation.Controls.Add(this.txtFirmwareVersion);
            this.gbFirmwareInformation.Controls.Add(this.txtProductID);
            this.gbFirmwareInformation.Controls.Add(this.txtVendorID);
            this.gbFirmwareInformation.Controls.Add(this.lbPages);
            this.gbFirmwareInformation.Controls.Add(this.lbFlashSize);
            this.gbFirmwareInformation.Controls.Add(this.lbHardwareRevision);
            this.gbFirmwareInformation.Controls.Add(this.lbFirmwareVersion);
            this.gbFirmwareInformation.Controls.Add(this.lbProductID);
            this.gbFirmwareInformation.Controls.Add(this.lbVendorID);
            this.gbFirmwareInformation.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbFirmwareInformation.Name = "gbFirmwareInformation";
            this.gbFirmwareInformation.TabStop = false;
            // 
            // txtPages
            // 
            resources.ApplyResources(this.txtPages, "txtPages");
            this.txtPages.Name = "txtPages";
            this.txtPages.ReadOnly = true;
            // 
            // txtFlashSize
            // 
            resources.ApplyResources(this.txtFlashSize, "txtFlashSize");
            this.txtFlashSize.Name = "txtFlashSize";
            this.txtFlashSize.ReadOnly = true;
            // 
            // txtHardwareRevision
            // 
            resources.ApplyResources(this.txtHardwareRevision, "txtHardwareRevision");
            this.txtHardwareRevision.Name = "txtHardwareRevision";
            this.txtHardwareRevision.ReadOnly = true;
            // 
            // txtFirmwareVersion
            // 
            resources.ApplyResources(this.txtFirmwareVersion, "txtFirmwareVersion");
            this.txtFirmwareVersion.Name = "txtFirmwareVersion";
            this.txtFirmwareVersion.ReadOnly = true;
            // 
            // txtProductID
            // 
            resources.ApplyResources(this.txtProductID, "txtProductID");
            this.txtProductID.Name = "txtProductID";
            this.txtProductID.ReadOnly = true;
            // 
            // txtVendorID
            // 
            resources.ApplyResources(this.txtVendorID, "txtVendorID");
            this.txtVendorID.Name = "txtVendorID";
            this.txtVendorID.ReadOnly = true;
            // 
            // lbPages
            // 
            resources.ApplyResources(this.lbPages, "lbPages");
            this.lbPages.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbPages.Name = "lbPages";
            // 
            // lbFlashSize
            // 
            resources.ApplyResources(this.lbFlashSize, "lbFlashSize");
            this.lbFlashSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFlashSize.Name = "lbFlashSize";
            // 
            // lbHardwareRevision
            // 
            resources.ApplyResources(this.lbHardwareRevision, "lbHardwareRevision");
            this.lbHardwareRevision.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbHardwareRevision.Name = "lbHardwareRevision";
            // 
            // lbFirmwareVersion
            // 
            resources.ApplyResources(this.lbFirmwareVersion, "lbFirmwareVersion");
            this.lbFirmwareVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbFirmwareVersion.Name = "lbFirmwareVersion";
            // 
            // lbProductID
            // 
            resources.ApplyResources(this.lbProductID, "lbProductID");
            this.lbProductID.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbProductID.Name = "lbProductID";
            // 
            // lbVendorID
            // 
            resources.ApplyResources(this.lbVendorID, "lbVendorID");
            this.lbVendorID.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbVendorID.Name = "lbVendorID";
            // 
            // lbAvailableFirmwareFiles
            // 
            resources.ApplyResources(this.lbAvailableFirmwareFiles, "lbAvailableFirmwareFiles");
            this.lbAvailableFirmwareFiles.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbAvailableFirmwareFiles.Name = "lbAvailableFirmwareFiles";
            // 
            // cbFirmwareFiles
            // 
            resources.ApplyResources(this.cbFirmwareFiles, "cbFirmwareFiles");
            this.cbFirmwareFiles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFirmwareFiles.FormattingEnabled = true;
            this.cbFirmwareFiles.Name = "cbFirmwareFiles";
            // 
            // btDownloadFirmware
            // 
            resources.ApplyResources(this.btDownloadFirmware, "btDownloadFirmware");
            this.btDownloadFirmware.Name = "btDownloadFirmware";
            this.btDownloadFirmware.UseVisualStyleBackColor = true;
            this.btDownloadFirmware.Click += new EventHandler(this.btDownloadFirmware_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "bin";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            // 
            // btWriteAuthentication
            // 
            resources.ApplyResources(this.btWriteAuthentication, "btWriteAuthentication");
            this.btWriteAuthentication.Name = "btWriteAuthentication";
            this.btWriteAuthentication.UseVisualStyleBackColor = true;
            this.btWriteAuthentication.Click += new EventHandler(this.btWriteAuthentication_Click);
            // 
            // updateInfo
            // 
            this.updateInfo.Interval = 2000;
            this.updateInfo.Tick += new EventHandler(this.updateInfo_Tick);
            // 
            // UpdateSelectionUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.Controls.Add(this.btWriteAuthentication);
            this.Controls.Add(this.btDownloadFirmware);
            this.Controls.Add(this.cbFirmwareFiles);
            this.Controls.Add(this.lbAvailableFirmwareFiles);
            this.Controls.Add(this.gbFirmwareInformation);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btUpdate);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateSelectionUI";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.gbFirmwareInformation.ResumeLayout(false);
            this.gbFirmwareInformation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
