/*
 * Dialog that edits a note and one optional picture for a measurement; the caller sets
 * AdditionalText and AdditionalImage before showing it and reads them back after. The picture
 * enters and leaves as bytes, and every picture added from a file passes through SetPicture, which
 * scales it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Measurements
{
    internal partial class AdditionalMeasurementInfo : Form
    {
        public AdditionalMeasurementInfo()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
        }

        public string AdditionalText
        {
            get { return txtAdditionalText.Text; }
            set { txtAdditionalText.Text = value; }
        }

        public byte[] AdditionalImage
        {
            get
            {
                // No picture maps to null, so a removed picture reads back as no image.
                if (picBoxAdditionalImage.Image == null)
                {
                    return null;
                }
                // The converter registered for the image's runtime type produces the bytes, so the
                // result is whatever that converter writes rather than a chosen file format.
                TypeConverter conv = TypeDescriptor.GetConverter(picBoxAdditionalImage.Image.GetType());
                return (byte[])conv.ConvertTo(picBoxAdditionalImage.Image, typeof(byte[]));
            }
            set
            {
                // A null value leaves any current picture in place instead of clearing it.
                if (value != null)
                {
                    MemoryStream memStream = new MemoryStream(value);
                    picBoxAdditionalImage.Image = Image.FromStream(memStream);
                }
            }
        }

        private void btAddImage_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false,
                Filter = "Image Files (*.bmp; *.jpg; *.jpeg; *.png; *.gif)|*.bmp;*.jpg;*.jpeg;*.png;*.gif"
            };

            try
            {
                // Cancelling, or any exception from the dialog or from loading the file, leaves
                // the current picture unchanged; exceptions are shown as a message.
                if (openDialog.ShowDialog(this) == DialogResult.OK)
                    SetPicture(Image.FromFile(openDialog.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Strings.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btRemoveImage_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, Strings.RemoveImageTxt, Strings.RemoveImageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                SetPicture(null);
        }

        private void SetPicture(Image image)
        {
            Image scaledImage = image;
            if (image != null)
            {
                // A 200 by 150 picture box, for example, keeps a 400 by 300 image; a null image
                // skips scaling and clears the box.
                scaledImage = UIHelpers.ResizeImage(image, picBoxAdditionalImage.Width * 2, picBoxAdditionalImage.Height * 2);
            }

            picBoxAdditionalImage.Image = scaledImage;
        }
    }
}
