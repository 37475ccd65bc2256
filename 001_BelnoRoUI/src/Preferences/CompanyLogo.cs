/*
 * Lets the user edit company details, a logo image, the interface language and the beta-tester and
 * statistics opt-ins. The text boxes bind to _info through companyInfoBindingSource, while the
 * picture box, checkboxes and language combo are filled from Settings in the constructor.
 * btSave_Click commits the bindings, saves company info, logo and settings in that order, and
 * restarts the program when the language changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Logic;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Preferences
{
    public partial class CompanyLogo : Form
    {
        private readonly CompanyInfo _info = new CompanyInfo(true);
        public CompanyLogo()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
            if (Settings.HasCompanyLogo)
                picBoxAdditionalImage.Image = Image.FromStream(Settings.GetCompanyLogo());
            companyInfoBindingSource.DataSource = _info;
            cboxLanguage.Items.AddRange(Enum.GetNames(typeof(Languages)).Select(s => (object)s).ToArray());
            cbBetaTester.Checked = Settings.Current.BetaTester;
            // Checked when the company website is empty, statistics were already on, or the user
            // is a beta tester.
            cbAllowStatisticsSharing.Checked = !_info.CompanyWebsite.Any() || Settings.Current.CollectStatistics || Settings.Current.BetaTester;
            // Beta testers cannot change the statistics box; it stays checked for them.
            cbAllowStatisticsSharing.Enabled = !Settings.Current.BetaTester;
            // Index equals the enum value only if Languages values run 0, 1, 2 in order, since the
            // items come from Enum.GetNames.
            cboxLanguage.SelectedIndex = (int) Settings.Current.Language;
        }



        private void cbBetaTester_CheckedChanged(object sender, EventArgs e)
        {
            cbAllowStatisticsSharing.Enabled = !cbBetaTester.Checked;
            // Turning beta on forces the box checked; turning it off restores the stored
            // CollectStatistics value.
            cbAllowStatisticsSharing.Checked = cbBetaTester.Checked || Settings.Current.CollectStatistics;
        }

        public byte[] SelectedLogo
        {
            get
            {
                // No image yields null, which is what SaveCompanyLogo receives on save.
                if (picBoxAdditionalImage.Image == null) return null;

                // Converts the image to bytes with its type's TypeDescriptor converter.
                return (byte[])TypeDescriptor.GetConverter(picBoxAdditionalImage.Image.GetType()).ConvertTo(picBoxAdditionalImage.Image, typeof(byte[]));
            }
            set
            {
                // Null leaves the current image in place; clearing goes through SetPicture(null).
                if (value != null)
                    picBoxAdditionalImage.Image = Image.FromStream(new MemoryStream(value));
            }
        }

        private void btAddImage_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false,
                Filter = @"Image Files (*.bmp; *.jpg; *.jpeg; *.png; *.gif)|*.bmp;*.jpg;*.jpeg;*.gif;*.png"
            };
            if (dialog.ShowDialog(this) != DialogResult.OK) return;
            SetPicture(dialog.FileName);
        }

        private void btRemoveImage_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, Strings.RemoveImageTxt, Strings.RemoveImageTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                SetPicture(null);
        }

        private void SetPicture(string imagePath)
        {
            try
            {
                Image img = null;
                if (imagePath != null)
                {
                    img = Image.FromFile(imagePath);

                    // Kept at twice the box size, e.g. a 100x50 box stores a 200x100 image.
                    img = UIHelpers.ResizeImage(img, picBoxAdditionalImage.Width * 2, picBoxAdditionalImage.Height * 2);
                }
                picBoxAdditionalImage.Image = img;
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, exc.Message, exc.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Pushes pending text-box edits into _info before it is saved.
                companyInfoBindingSource.EndEdit();
                _info.Save();
                Settings.SaveCompanyLogo(SelectedLogo);
                // Compared before Language is overwritten below, since afterwards the two would
                // always match.
                var restart = Settings.Current.Language != (Languages)cboxLanguage.SelectedIndex;
                Settings.Current.BetaTester = cbBetaTester.Checked;
                // Requires Enabled too, so a beta tester, whose box is disabled but checked,
                // stores CollectStatistics as false.
                Settings.Current.CollectStatistics = cbAllowStatisticsSharing.Checked && cbAllowStatisticsSharing.Enabled;
                Settings.Current.Language = (Languages)cboxLanguage.SelectedIndex;
                Settings.Save();
                if (restart)
                {
                    // Runs after Settings.Save, so the new language is already stored.
                    Program.Restart();
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception exc)
            {
                // A failure keeps the dialog open with DialogResult unset, and steps already done
                // in the try are not undone.
                MessageBox.Show(this, exc.Message, exc.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Source.GUI, exc, "Failed to update CompanyInformation");
            }
        }
    }
}
