/*
 * A label that keeps its width and sets its height to the word-wrapped height of its text whenever
 * the text, font or size change.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
    public sealed class GrowLabel : Label
    {
        /// <summary>
        /// Guards against reentry: setting Height raises OnSizeChanged, which calls ResizeLabel
        /// again and would otherwise recurse.
        /// </summary>
        private bool _growing;

        public GrowLabel()
        {
            this.AutoSize = false;
        }
        
        private void ResizeLabel()
        {
            if(this._growing)
            {
                return;
            }

            try
            {
                this._growing = true;

                // Height is unbounded, so the measurement wraps only at the current width; e.g. a
                // long text in a 100 pixel wide label returns the height of all its wrapped lines.
                var size = new Size(this.Width, int.MaxValue);
                size = TextRenderer.MeasureText(this.Text, this.Font, size, TextFormatFlags.WordBreak);

                this.Height = size.Height;
            }
            finally
            {
                this._growing = false;
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;

                this.ResizeLabel();
            }
        }
        
        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            this.ResizeLabel();
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            this.ResizeLabel();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            this.ResizeLabel();
        }
    }
}
