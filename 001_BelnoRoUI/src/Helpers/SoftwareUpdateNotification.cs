/*
 * Builds a modal update prompt from release information. The message text and colours follow
 * whether the update is forced, optional or has no information at all. A link is shown when the
 * annotations carry a URL, and the dismiss button is disabled for forced updates. The static
 * helpers show the dialog and report true only when the user chose to update now.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic.Services;
using BelnoRo.Text;

namespace BelnoRo.UI.Helpers
{
    /// <summary>
    /// Provides a dialog for a software update notification
    /// </summary>
    public class SoftwareUpdateNotification : Form
    {
        private const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Annotations and stable information are taken from the release information once; all
        /// three are null when the dialog is opened without release information.
        /// </summary>
        private readonly IReleaseInformation? _releaseInformation;
        private readonly IReleaseAnnotation? _annotations;
        private readonly IStableInformation? _stable;

        private IContainer components;
        private PictureBox pictureBoxIcon;
        private Label lbCommentMessage;
        private LinkLabel lbLinkURL;
        private Button btOK;
        private Button btUpdateNow;

        public SoftwareUpdateNotification(IReleaseInformation? releaseInformation)
        {
            this._releaseInformation = releaseInformation;
            this._annotations = releaseInformation?.ReleaseAnnotation;
            this._stable = releaseInformation?.StableInformation;

            this.BeginIgnoreDPI();
            this.InitializeComponent();

            this.UpdateCommentText();
            this.UpdateDialogImage();
            this.UpdateOkButton();
            this.UpdateLink();
        }

        /// <summary>
        /// Updates the comment text according to the release information.
        /// </summary>
        private void UpdateCommentText()
        {
            // Branches are checked in order: no information, forced, then optional. Each sets
            // colours and text, using the annotation comment when it is not null and the fixed
            // text otherwise.
            if(this._releaseInformation == null) {
                this.SetLabelState(Color.Red, Color.GhostWhite, Strings.NoUpdateForToLong, Strings.NoInternet);
                return;
            }

            if(this._releaseInformation.ForceUpdate) {
                // For a forced update the fallback depends on the stable information; e.g. a
                // stable ForceUpdate of true falls back to the latest-stable text rather than the
                // deprecated-version text.
                this.SetLabelState(
                    Color.Red,
                    Color.GhostWhite,
                    this._annotations!.Comment,
                    (this._stable!.ForceUpdate ? Strings.UpdateToLatestStable : Strings.DeprecatedVersion)
                );

                return;
            }

            if(this._releaseInformation.OptionalUpdate) {
                this.SetLabelState(Color.Orange, Color.Black, this._annotations!.Comment, Strings.ObsoleteVersion);
                return;
            }

            // Should not be reached!
            this.SetLabelState(Color.Red, Color.GhostWhite, null, Strings.UnkownReleaseInfo);
        }

        private void SetLabelState(Color backColor, Color foreColor, string? annotation, string fallbackText)
        {
            lbCommentMessage.BackColor = backColor;
            lbCommentMessage.ForeColor = foreColor;

            lbCommentMessage.Text = annotation ?? fallbackText;
        }

        private void UpdateLink()
        {
            // A null annotations object also yields null here, so the link stays hidden both
            // without annotations and without a URL.
            var notDefault = this._annotations?.URL != default(Uri);

            this.lbLinkURL.Visible = notDefault;
            if(notDefault) {
                this.lbLinkURL.Text = this._annotations!.URL!.ToString();
            }
        }

        private void UpdateDialogImage()
        {
            this.pictureBoxIcon.Visible = false;
        }

        private void UpdateOkButton()
        {
            // With the close box removed, a forced update leaves Update Now as the remaining
            // enabled button.
            this.btOK.Enabled = this._releaseInformation == null || !this._releaseInformation.ForceUpdate;
        }

        /// <summary>
        /// Overridden for no CloseBox.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                var cp = base.CreateParams;
                cp.ClassStyle |= CP_NOCLOSE_BUTTON;

                return cp;
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog; Ignore makes the static helpers return
        /// false.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Ignore;
        }

        private void btUpdateNow_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void lbLinkURL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(this._annotations!.URL!.ToString());
        }

        /// <summary>
        /// Requests a software update from the user
        /// </summary>
        public static bool RequestUpdate(IWin32Window parent, IReleaseInformation releaseInformation)
        {
            // The result is true only when Update Now set DialogResult to OK; closing with any
            // other result gives false.
            return new SoftwareUpdateNotification(releaseInformation).ShowDialog(parent) == DialogResult.OK;
        }

        /// <summary>
        /// Requests a software update since no internet for to long
        /// </summary>
        public static bool NoInternetForToLong(IWin32Window parent)
        {
            // Passing null selects the no-internet path of every Update method: red no-internet
            // text, a hidden link and an enabled dismiss button.
            return new SoftwareUpdateNotification(null).ShowDialog(parent) == DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoftwareUpdateNotification));
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.lbCommentMessage = new System.Windows.Forms.Label();
            this.lbLinkURL = new System.Windows.Forms.LinkLabel();
            this.btOK = new System.Windows.Forms.Button();
            this.btUpdateNow = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxIcon
            // 
            resources.ApplyResources(this.pictureBoxIcon, "pictureBoxIcon");
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.TabStop = false;
            // 
            // lbCommentMessage
            // 
            resources.ApplyResources(this.lbCommentMessage, "lbCommentMessage");
            this.lbCommentMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbCommentMessage.ForeColor = System.Drawing.Color.Red;
            this.lbCommentMessage.Name = "lbCommentMessage";
            // 
            // lbLinkURL
            // 
            resources.ApplyResources(this.lbLinkURL, "lbLinkURL");
            this.lbLinkURL.Name = "lbLinkURL";
            this.lbLinkURL.TabStop = true;
            this.lbLinkURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbLinkURL_LinkClicked);
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btUpdateNow
            // 
            resources.ApplyResources(this.btUpdateNow, "btUpdateNow");
            this.btUpdateNow.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btUpdateNow.Name = "btUpdateNow";
            this.btUpdateNow.UseVisualStyleBackColor = true;
            this.btUpdateNow.Click += new System.EventHandler(this.btUpdateNow_Click);
            // 
            // SoftwareUpdateNotification
            // 
            this.AcceptButton = this.btUpdateNow;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btOK;
            this.Controls.Add(this.btUpdateNow);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.lbLinkURL);
            this.Controls.Add(this.lbCommentMessage);
            this.Controls.Add(this.pictureBoxIcon);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SoftwareUpdateNotification";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
