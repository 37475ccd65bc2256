using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BelnoRo.Core.GUI.PropertyGrid
{
    /// <summary>
    /// File picker for a setting that names a program to start.
    /// </summary>
    public class ApplicationFileNameEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Applications (*.exe;*.bat;*.cmd)|*.exe;*.bat;*.cmd|All files (*.*)|*.*";
        }
    }
}
