/*
 * Keeps a label's width fixed and sets its height to the height of its word-wrapped text,
 * measuring again after any change of text, font or size. Setting Height raises a size change that
 * would re-enter the resize, and the _growing flag stops that recursion.
 */
using System;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
	public sealed class ClosableGrowLabel : ClosableLabel
	{
		private bool _growing;

		public ClosableGrowLabel() => AutoSize = false;

		private void ResizeLabel()
		{
			if (_growing) return;
			try
			{
				_growing = true;
				var MaxSize = new System.Drawing.Size(Width, int.MaxValue);
				var TxtSize = TextRenderer.MeasureText(Text, Font, MaxSize, TextFormatFlags.WordBreak);
				Height = TxtSize.Height;
			}
			finally
			{
				_growing = false;
			}
		}

		public override string Text
		{
			get => base.Text;
			set
			{
				base.Text = value;
				ResizeLabel();
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged( e);
			ResizeLabel();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged( e);
			ResizeLabel();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged( e);
			ResizeLabel();
		}
	}
}
