/*
 * Displays bootloader firmware information for a connected device and drives firmware updates,
 * downloads, reboots and authentication commands through a shared Bootloader instance. OnShown
 * asks the bootloader for version information, and ReceivedFirmwareInformation applies each answer
 * on the GUI thread: it fills the read-only boxes, enables buttons from the device flags, and
 * rebuilds the firmware list only when the information or the checkbox state changed. Transfers
 * call UpdateUI(false) first, and TransferFinished either re-enables the form and requests fresh
 * information or runs a restart delegate to retry. Authentication actions report through the
 * caller's notification delegate and, on success, request fresh information so the flags and
 * buttons are redrawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DalteVo.Firmware.LibFiles.Crypto;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.Writers;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;

namespace DalteVo.Firmware.LibUpdate.UI
{
    internal partial class UpdateSelectionUI : Form
    {
        /// <summary>
        /// Added to the window class style in CreateParams when the close button is to be disabled.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Receives message text, a title and a success flag; it is called with ?. so a null
        /// delegate is allowed.
        /// </summary>
        private readonly Action<string, string, bool> _resultNotification;

        /// <summary>
        /// The last information accepted as changed; ReceivedFirmwareInformation compares new
        /// answers against it to decide whether the firmware list is rebuilt.
        /// </summary>
        private FirmwareInformation _lastInformation;

        private readonly Bootloader _bootloader;

        /// <summary>
        /// Compared with cbShowInvalidVersions.Checked, so toggling the box forces a list rebuild
        /// even when the device information is equal.
        /// </summary>
        private bool _lastCheckState;

        /// <summary>
        /// Read only by CreateParams, which is evaluated when the window handle is created, so it
        /// must be set in the constructor before the form is shown.
        /// </summary>
        private readonly bool _disableFormCloseButton;

        public UpdateSelectionUI(Bootloader bootloader, bool disableFormCloseButton, Action<string, string, bool> resultNotification)
        {
            InitializeComponent();

            _bootloader = bootloader;
            _resultNotification = resultNotification;
            _disableFormCloseButton = disableFormCloseButton;

            // Writing the secret dereferences ProgrammingParameters, so the button starts disabled
            // without them; ReceivedFirmwareInformation keeps the same condition later.
            btWriteSecret.Enabled = bootloader.ProgrammingParameters != null;
            // The download button and the invalid-versions box are hidden, but their handlers stay
            // wired and btDownloadFirmware.Enabled is still assigned elsewhere.
            btDownloadFirmware.Visible = false;
            cbShowInvalidVersions.Visible = false;
        }

        /// <inheritdoc />
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The first request is sent once the form is visible; its callback fills all fields or
            // closes the form if no information arrives.
            _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
        }

        /// <inheritdoc />
        protected override CreateParams CreateParams
        {
            get
            {
                var result = base.CreateParams;
                if (_disableFormCloseButton)
                {
                    // Combines the flag with the base class style rather than replacing it, so the
                    // other base styles are kept.
                    result.ClassStyle |= CP_NOCLOSE_BUTTON;
                }
                return result;
            }
        }

        /// <summary>
        /// May be called from a non-GUI thread, so all control access happens inside RunOnGuiAsync.
        /// </summary>
        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation resultInfo)
        {
            this.RunOnGuiAsync(() =>
            {
                // A null info stays null and selects the else branch; a non-null object of another
                // type throws InvalidCastException.
                var rinfo = (FirmwareInformation) info;

                // A null answer always counts as changed; otherwise Equals against the previous
                // answer and the checkbox state decide.
                var changed = rinfo == null || !rinfo.Equals(_lastInformation) || cbShowInvalidVersions.Checked != _lastCheckState;
                if (changed)
                {
                    _lastInformation = rinfo;
                }

                if (rinfo != null)
                {
                    // Uppercase hex padded to four digits, e.g. 255 becomes "00FF".
                    txtVendorID.Text = $"{rinfo.VendorID:X4}";
                    txtProductID.Text = $"{rinfo.ProductID:X4}";
                    txtHardwareRevision.Text = rinfo.HardwareRevision?.ToString();
                    // When the version is null the ?. yields null and the box shows just "v".
                    txtBootloaderVersion.Text = @"v" + rinfo.BootloaderVersion?.ToString(2);
                    txtFirmwareVersion.Text = @"v" + rinfo.FirmwareVersion?.ToString(2);
                    txtProductionDate.Text = rinfo.ProductionDateString;
                    // The sign time box always shows this fixed text in this method.
                    txtSignTime.Text = " -- NONE -- ";
                    txtFlashSize.Text = $"{rinfo.FlashSize / 1024} KB";
                    // Pages above 1 KB are shown in KB, e.g. PageSize 2048 gives "N (2 KB)", while
                    // exactly 1024 is not above 1024 and gives "N (1024 B)".
                    txtFlashPages.Text = rinfo.PageSize > 1024 ? $"{rinfo.Pages} ({rinfo.PageSize / 1024} KB)" : $"{rinfo.Pages} ({rinfo.PageSize} B)";
                    txtApplicationSize.Text = $"{rinfo.ApplicationSize / 1024} KB";
                    txtApplicationPages.Text = $"{rinfo.ApplicationPages}";
                    txtEepromSize.Text = $"{rinfo.EepromSize / 1024} KB";
                    txtEepromPages.Text = $"{rinfo.EepromPages}";
                    // Zero-padded to five digits, e.g. 42 becomes "00042".
                    txtSequenceNumber.Text = $"{rinfo.SequenceNumber:D5}";

                    // Authentication is offered only once the device has a secret.
                    btAuthenticate.Enabled = !rinfo.FlagSecretRequired;
                    var enableUnlock = rinfo.FeatUnlocking && !rinfo.FlagSecretRequired;
                    // Unlock and Lock are mutually exclusive by FlagLocked, and both stay disabled
                    // unless unlocking is supported and a secret exists.
                    btUnlock.Enabled = rinfo.FlagLocked & enableUnlock;
                    btLock.Enabled = !rinfo.FlagLocked & enableUnlock;

                    // Key exchange and writing the secret are offered only while the device still
                    // needs a secret. btWriteSecret also keeps the constructor's condition.
                    btKeyExchange.Enabled = rinfo.FlagSecretRequired;
                    btWriteSecret.Enabled = rinfo.FlagSecretRequired && _bootloader.ProgrammingParameters != null;

                    if (changed)
                    {
                        // BeginUpdate/EndUpdate suppress redrawing while the list is cleared and
                        // refilled.
                        cbFirmwareFiles.BeginUpdate();
                        cbFirmwareFiles.Items.Clear();
                        if (cbShowInvalidVersions.Checked)
                        {
                            cbFirmwareFiles.Items.AddRange(_bootloader.AvailableFirmwareFiles);
                            // Selects the last entry, or nothing when the list is empty because
                            // LastOrDefault returns null.
                            cbFirmwareFiles.SelectedItem = _bootloader.AvailableFirmwareFiles.LastOrDefault();
                        }
                        else
                        {
                            cbFirmwareFiles.Items.AddRange(rinfo.GetAvailableFiles);
                            cbFirmwareFiles.SelectedItem = rinfo.GetAvailableFiles.LastOrDefault();
                        }
                        cbFirmwareFiles.EndUpdate();
                    }

                    // Both buttons get the same value: they need at least one listed file, an
                    // authenticated device and an unlocked device.
                    btUpdate.Enabled = btDownloadFirmware.Enabled = cbFirmwareFiles.Items.Count > 0 && rinfo.FlagAuthenticated && !rinfo.FlagLocked;

                    var flags = new Dictionary<string, bool>
                    {
                        { "Feature Authentication", rinfo.FeatAuthentication },
                        { "Feature Encryption", rinfo.FeatEncryption },
                        { "Feature CRC Validation", rinfo.FeatChecksumValidation },
                        { "Feature Write EEPROM", rinfo.FeatWriteEeprom },
                        { "Feature True EEPROM", rinfo.FeatTrueEeprom },
                        { "Feature Unlocking",  rinfo.FeatUnlocking},
                        { "Feature Two-Pass Secret", rinfo.FeatTwoPassSecret},
                        { "Has Authentication", rinfo.FlagAuthenticated },
                        { "Has Valid Application CRC", rinfo.FlagValidApplicationCRC },
                        { "Has Valid Bootloader CRC", rinfo.FlagValidBootloaderCRC },
                        { "Has Valid Data CRCs", rinfo.FlagValidDataCRCs },
                        { "Has Secret", !rinfo.FlagSecretRequired },
                        { "Is Locked", rinfo.FlagLocked }
                    };
                    // Each line holds the value right-aligned to eight characters, then the name,
                    // e.g. "    True : Is Locked".
                    lbShowFlags.Text = string.Join("\n", flags.Select(kvp => $"{kvp.Value,8} : {kvp.Key}"));

                    btGotoApplication.Enabled = rinfo.FlagValidApplicationCRC && !rinfo.FlagLocked;
                    btReboot.Enabled = !rinfo.FlagLocked;
                }
                else
                {
                    // A null answer resets every box to a placeholder, clears flags and list,
                    // disables the controls and stops polling, then closes the form.
                    txtVendorID.Text = txtProductID.Text = txtFirmwareVersion.Text = txtBootloaderVersion.Text =
                        txtHardwareRevision.Text = txtFlashSize.Text = txtFlashPages.Text = txtApplicationSize.Text =
                            txtApplicationPages.Text = txtEepromSize.Text = txtProductionDate.Text = txtSignTime.Text = txtEepromPages.Text = txtSequenceNumber.Text = "----";
                    lbShowFlags.Text = "";
                    cbFirmwareFiles.Items.Clear();
                    UpdateUI(false);
                    Close();
                }
            }
            );
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btUpdate_Click(object sender, EventArgs e)
        {
            UpdateUI(false);
            
            // The as-cast gives null when nothing is selected; that value is passed to Update
            // unchanged.
            var selectedInfo = cbFirmwareFiles.SelectedItem as IFileInformation;
            var pm = _bootloader.CreateProgressMonitor(Text);

            // On Retry the restart delegate calls this handler again, which re-reads the current
            // selection and creates a new progress monitor.
            _bootloader.Update(selectedInfo, pm
                , (result, info) =>
                {
                    TransferFinished(result, info, () => btUpdate_Click(sender, e));
                });
        }

        private void btDownloadFirmware_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog returns before UpdateUI, so the form stays enabled.
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            UpdateUI(false);

            Download(saveFileDialog.FileName);
        }

        private void Download(string file)
        {
            var pm = _bootloader.CreateProgressMonitor(Text);

            _bootloader.Download(file, pm
                , (result, info) =>
                {
                    // A retry reuses the same file path without showing the save dialog again.
                    TransferFinished(result, info, () => Download(file));
                });
        }

        /// <summary>
        /// One flag drives the poll timer, the transfer buttons, Close and the authentication
        /// group, so a transfer cannot be interrupted from this form and no information requests
        /// run during it.
        /// </summary>
        private void UpdateUI(bool enable)
        {
            updateInfo.Enabled = btUpdate.Enabled = btDownloadFirmware.Enabled = btClose.Enabled = gbAuthInterface.Enabled = enable;
        }

        private void updateInfo_Tick(object sender, EventArgs e)
        {
            // GetVersionInformation is called only when the device is connected; a disconnect or a
            // false return from the request closes the form.
            if (!_bootloader.DeviceConnected || !_bootloader.GetVersionInformation(ReceivedFirmwareInformation))
            {
                Close();
            }
        }

        private void btGotoApplication_Click(object sender, EventArgs e)
        {
            // No callback is passed and no refresh is requested here.
            _bootloader.GotoApplication();
        }

        private void btReboot_Click(object sender, EventArgs e)
        {
            _bootloader.RebootBootloader();
        }

        private void cbShowInvalidVersions_CheckedChanged(object sender, EventArgs e)
        {
            // Requests fresh information so the list is rebuilt; the checkbox comparison in
            // ReceivedFirmwareInformation marks the answer as changed.
            _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
        }

        private void btReadConfig_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            // The stopwatch runs from the click to the callback, so the reported time includes the
            // whole device round trip.
            _bootloader.ReadCryptoConfig((o, args, status, config) =>
            {
                _resultNotification?.Invoke($"time:    {sw.Elapsed}\r\n" +
                                            $"args:    {args}\r\n" +
                                            $"status:  {status}\r\n\r\n" +
                                            config.ToStringUserFriendly(), "Cryptography Configuration", args.Success && status.HasCompleted && !status.Failure);
            });
        }

        private void btReadHmacSignature_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            // Falls back to a new array of HmacKeySize bytes from Utils.CreateByteArray when
            // ProgrammingParameters or its InternalAuthKey is null.
            var authKey = _bootloader.ProgrammingParameters?.InternalAuthKey ?? Utils.CreateByteArray(_bootloader.CryptoConfiguration.Config.HmacKeySize);
            _bootloader.ReadHmacSignature(authKey, (o, args, status, valid) =>
            {
                _resultNotification?.Invoke(valid ? "VALID HMAC signature" : "!! ERROR !! HMAC signature invalid", "HMAC Signature", args.Success && status.HasCompleted && !status.Failure);
            }
            );
        }

        private void btReadEcDsaSignature_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            // Null when ProgrammingParameters is null; it is passed to ReadEcDsaSignature as is.
            var publicKey = _bootloader.ProgrammingParameters?.PublicKey;
            _bootloader.ReadEcDsaSignature(publicKey, (o, args, status, valid) =>
                {
                    _resultNotification?.Invoke(valid ? "VALID ECDSA signature" : "!! ERROR !! ECDSA signature invalid", "ECDSA Signature", args.Success && status.HasCompleted && !status.Failure);
                }
            );
        }


        private void btAuthenticate_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            // Same fallback as the HMAC read, but with the external authentication key.
            var authKey = _bootloader.ProgrammingParameters?.ExternalAuthKey ?? Utils.CreateByteArray(_bootloader.CryptoConfiguration.Config.HmacKeySize);
            _bootloader.Authenticate(authKey, (o, args, status) =>
                {
                    _resultNotification?.Invoke($"time:    {sw.Elapsed}\r\n" +
                                                $"args:    {args}\r\n" +
                                                $"status:  {status}", "Authentiation Result", args.Success && status.HasCompleted && !status.Failure);
                    // Refreshing only after an Ok status lets FlagAuthenticated re-enable Update
                    // and the other buttons that depend on it.
                    if (args.Success && status.Status == AuthStatus.Ok)
                    {
                        _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
                    }
                }
            );
        }

        private void btUnlock_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            // The unlock key falls back to a new HmacKeySize array as well.
            var key = _bootloader.ProgrammingParameters?.UnlockKey ?? Utils.CreateByteArray(_bootloader.CryptoConfiguration.Config.HmacKeySize);
            _bootloader.Unlock(key, (o, args, status) =>
                {
                    _resultNotification?.Invoke($"time:    {sw.Elapsed}\r\n" +
                                                $"args:    {args}\r\n" +
                                                $"status:  {status}", "Unlock Result", args.Success && status.HasCompleted && !status.Failure);

                    if (args.Success && status.Status == AuthStatus.Ok)
                    {
                        _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
                    }
                }
            );
        }

        private void btLock_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            _bootloader.Lock((o, args, status) =>
                {
                    _resultNotification?.Invoke($"time:    {sw.Elapsed}\r\n" +
                                                $"args:    {args}\r\n" +
                                                $"status:  {status}", "Lock Result", args.Success && status.HasCompleted && !status.Failure);

                    // A successful lock refreshes the flags so Unlock becomes available and
                    // Update, App and Bld are disabled.
                    if (args.Success && status.Status == AuthStatus.Ok)
                    {
                        _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
                    }
                }
            );
        }

        private void btKeyExchange_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            _bootloader.KeyExchange((o, args, status) =>
                {
                    _resultNotification?.Invoke($"time:    {sw.Elapsed}\r\n" +
                                                $"args:    {args}\r\n" +
                                                $"status:  {status}", "KeyExchange Result", args.Success && status.HasCompleted && !status.Failure);
                }
            );
        }

        private void btWriteSecret_Click(object sender, EventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();
            // Dereferenced without a null check; the button is only enabled when
            // ProgrammingParameters is not null.
            var masterKey = _bootloader.ProgrammingParameters.MasterKey;
            var splitKey = _bootloader.ProgrammingParameters.KeySplitMask;
            // WriteSecret receives the split mask together with SHA1.CalculateMac of the master
            // key.
            var hash = SHA1.CalculateMac(masterKey);
            byte[] masterPass1;
            byte[] masterPass2;
            var writer = new XteaWriter();
            writer.SplitSecret(_bootloader.ProgrammingParameters, out masterPass1, out masterPass2);
            
            _bootloader.WriteSecret(splitKey, hash, (o, args, status) =>
                {
                    _resultNotification?.Invoke($"time:    {sw.Elapsed}\r\n" +
                                                $"args:    {args}\r\n" +
                                                $"status:  {status}", "Write Secret Result", args.Success && status.HasCompleted && !status.Failure);
                    // Unlike the other handlers, this refresh depends only on args.Success, not on
                    // the status.
                    if (args.Success)
                    {
                        _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
                    }
                }
            );
        }

        private void TransferFinished(UpdateResult result, ResultInformation info, Action restartFunction)
        {
            this.RunOnGuiAsync(() =>
            {
                // Success shows a single OK button; any other result offers Retry and Cancel with
                // an error icon.
                var success = result == UpdateResult.Success;

                var buttons = success ? MessageBoxButtons.OK : MessageBoxButtons.RetryCancel;
                var icon = success ? MessageBoxIcon.Information : MessageBoxIcon.Error;

                // Any answer other than Retry (OK, Cancel or closing the box) re-enables the form,
                // restarts polling and requests fresh information.
                if (MessageBox.Show(this, info.Message, info.Title, buttons, icon) != DialogResult.Retry)
                {
                    UpdateUI(true);
                    _bootloader.GetVersionInformation(ReceivedFirmwareInformation);
                }
                else
                {
                    // Retry leaves the form disabled because UpdateUI(true) is skipped, and the
                    // restart delegate starts the same transfer again.
                    restartFunction();
                }
            }
            );
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handlers run first; the timer is then stopped and disposed regardless of
            // e.Cancel.
            base.OnClosing(e);

            try
            {
                // Stopping the timer prevents further ticks from requesting information or calling
                // Close on a closing form; exceptions from stopping or disposing are ignored.
                updateInfo.Enabled = false;
                updateInfo.Dispose();
            }
            catch (Exception) { }
        }

    }
}
