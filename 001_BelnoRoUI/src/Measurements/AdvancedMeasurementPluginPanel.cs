/*
 * Panel showing one measurement plugin as a radio button with its description and example image,
 * growing taller when the description needs more room than the image.
 */
using System.Windows.Forms;
using BelnoRo.Core.Plugins;

namespace BelnoRo.UI.Measurements
{
    public partial class AdvancedMeasurementPluginPanel : UserControl
    {
        private ISingleMeasurementPlugin _plugin;

        public AdvancedMeasurementPluginPanel(ISingleMeasurementPlugin plugin, int width)
        {
            InitializeComponent();
            // Width is set before Plugin so the description is measured at the final width.
            Width = width;
            Plugin = plugin;
            Label.ForeColor = System.Drawing.SystemColors.GrayText;
        }

        public ISingleMeasurementPlugin Plugin
        {
            get
            {
                return _plugin;
            }
            set
            {
                _plugin = value;
                RadioButton.Text = _plugin.LocalizedName;
                RadioButton.Tag = _plugin;
                Label.Text = _plugin.LocalizedDescription;
                PictureBox.Image = _plugin.ExampleImage;

                int newLabelHeight = GetTextHeight(_plugin.LocalizedDescription, Width);
                // Height grows only by how much the measured text exceeds the picture box: with
                // the 71-pixel box, a 91-pixel measurement adds 20 and anything up to 71 adds
                // nothing; each assignment adds again.
                int diff = System.Math.Max(newLabelHeight, PictureBox.Height) - PictureBox.Height;
                if (diff >= 0)
                {
                    Height += diff;
                }
            }
        }

        private int GetTextHeight(string text, int width)
        {
            System.Drawing.Graphics g = CreateGraphics();
            // Wraps at the given width less the label's left and right margins, then adds 20
            // pixels.
            int height = (int)g.MeasureString(text, Label.Font, width - Label.Margin.Left - Label.Margin.Right).Height + 20;
            g.Dispose();

            return height;
        }

        public RadioButton RadioButton { get; private set; }
        public Label Label { get; private set; }
        public PictureBox PictureBox { get; private set; }
    }
}
