using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BelnoRo.Core.GUI.Extensions
{
    /// <summary>
    /// File picker for a setting that names an image file.
    /// </summary>
    public class ImageFileNameEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Images (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files (*.*)|*.*";
        }
    }
}
