using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Logic;
using BelnoRo.Text;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI
{
    /// <summary>
    /// The about window. As the splash (<c>new AboutForm(true)</c>) it also shows the progress of
    /// the five start-up loaders, which the main form starts from its Shown event and which report
    /// through the monitors below; it closes once every loader is done (or on a click).
    /// </summary>
    internal class AboutForm : Form
    {
        private readonly ProgressRow[] _loaders;

        public AboutForm() : this(false)
        {
        }

        public AboutForm(bool splash)
        {
            Text = "About " + Application.ProductName;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            FormBorderStyle = splash ? FormBorderStyle.None : FormBorderStyle.FixedDialog;
            BackColor = Color.White;
            Padding = new Padding(12);
            var about = new Label
            {
                Dock = DockStyle.Top,
                Height = 60,
                Font = new Font(Font.FontFamily, 12, FontStyle.Bold),
                Text = Core.Utils.Format("{0}\r\n{1} {2}", Application.ProductName, Strings.SoftwareVersion, LogicRelease.CompleteVersion)
            };

            _loaders = splash
                ? new[] { "Loading battery profiles", "Loading devices", "Loading cloud storage providers", "Loading new battery profiles", "Updating the measurement database" }
                    .Select(text => new ProgressRow(text) { Dock = DockStyle.Top }).ToArray()
                : new ProgressRow[0];
            foreach (var loader in _loaders.AsEnumerable().Reverse())
            {
                loader.Closed += Loader_Closed;
                Controls.Add(loader);
            }
            Controls.Add(about);
            ClientSize = new Size(420, 84 + _loaders.Length * 40 + (splash ? 0 : 36));

            if (splash)
            {
                foreach (Control control in Controls)
                    control.Click += (sender, args) => Close();
                Click += (sender, args) => Close();
            }
            else
            {
                var ok = new Button { Text = Strings.GeneralOK, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                ok.Location = new Point(ClientSize.Width - ok.Width - 12, ClientSize.Height - ok.Height - 8);
                Controls.Add(ok);
                AcceptButton = CancelButton = ok;
            }
        }

        public IProgressMonitor ProfileProgressMonitor() => _loaders.ElementAtOrDefault(0);
        public IProgressMonitor DeviceProgressMonitor() => _loaders.ElementAtOrDefault(1);
        public IProgressMonitor StorageProgressMonitor() => _loaders.ElementAtOrDefault(2);
        public IProgressMonitor ProfileUpdateMonitor() => _loaders.ElementAtOrDefault(3);
        public IProgressMonitor ResultsProgressMonitor() => _loaders.ElementAtOrDefault(4);

        private void Loader_Closed(object sender, EventArgs args)
        {
            if (_loaders.All(l => l.IsDone))
                Close();
        }
    }
}
