/*
 * Support dialog that shows contact and help links, collects system information, and offers to
 * copy it or launch a helper executable. A static field tracks one instance: DisplayForm opens it
 * modally or focuses the open one, and closing clears the field. When shown, the form disables
 * copying and requests system information; the callback fills the text box on the UI thread and
 * re-enables copying.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;

namespace BelnoRo.UI.Helpers
{
    public partial class SupportInformation : Form
    {
        private static SupportInformation _thisInstance;

        /// <summary>
        /// Holds the label's own text while the label temporarily shows the text box's initial
        /// text.
        /// </summary>
        private string _oldLabelText;

        internal static void DisplayForm()
        {
            if (_thisInstance == null)
            {
                _thisInstance = new SupportInformation();
                // ShowDialog blocks until the form closes, so the else branch is reached only by
                // calls made while the dialog is open.
                _thisInstance.ShowDialog();
            }
            else
                _thisInstance.Focus();
        }

        public SupportInformation()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
            llbQuestionsAndAnswers.Text = SystemSettings.QuestionsAndAnswersUrl.TranslatedOrDefault(Settings.Current.Language);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // update info
            _oldLabelText = lbSystemInformation.Text;
            lbSystemInformation.Text = rtbSystemInformation.Text;
            btCopyAll.Enabled = false;
            SystemInformation.GetSystemInformation(SystemInformationCallback);
        }

        private void SystemInformationCallback(SystemInformation info)
        {
            // The callback may arrive on another thread. In that case it re-posts itself with
            // BeginInvoke, so controls are touched only on the UI thread.
            if (!InvokeRequired)
            {
                lbSystemInformation.Text = _oldLabelText;
                rtbSystemInformation.Text = info.SystemInfo;
                btCopyAll.Enabled = true;
            }
            else
                BeginInvoke(new Action<SystemInformation>(SystemInformationCallback), info);
        }

        private void llbSupportMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Builds a mailto URI from the link text and lets the shell open the default mail
            // handler.
            Process.Start(Core.Utils.Format("mailto:{0}", llbSupportMail.Text));
        }

        private void llbQuestionsAndAnswers_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            btHelp_Click(sender, e);
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
            Process.Start(SystemSettings.QuestionsAndAnswersUrl.TranslatedOrDefault(Settings.Current.Language));
        }

        private void btStartAeroAdmin_Click(object sender, EventArgs e)
        {
            try
            {
                // A missing file gets its own message; other failures from starting the process
                // land in the catch, which shows the exception text.
                if (!File.Exists(AeroAdminLocation))
                {
                    MessageBox.Show(this, Strings.AeroAdminMissingMessage, Strings.AeroAdminFailedTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                Process.Start(AeroAdminLocation);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, String.Format(Strings.AeroAdminFailedMessage, ex.Message), Strings.AeroAdminFailedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            _thisInstance = null;
            base.OnClosing(e);
        }

        private static string AeroAdminLocation
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "AeroAdmin.exe"); }
        }

        private void btCopyAll_Click(object sender, EventArgs e)
        {
            // The copied text stays on the clipboard after the program exits, and the call retries
            // up to 10 times, 50 ms apart, if the clipboard is busy.
            Clipboard.SetDataObject(rtbSystemInformation.Text, true, 10, 50);
        }
    }
}
