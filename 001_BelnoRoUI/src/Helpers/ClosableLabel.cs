/*
 * Paints a small close button in the label's top-right corner while ShowCloseButton is true, and
 * raises CloseButtonClicked when that button is pressed. Each paint records the button's
 * rectangle. Each mouse move tests the pointer against that rectangle to set CloseButtonState, and
 * the state picks the button's colour on the next paint. A mouse down fires the event only while
 * the state is MouseOver, so hit-testing depends on a paint having happened first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
	public class ClosableLabel : Label
	{
		/// <summary>
		/// Gap in pixels between the button and the client area's right and top edges; on a label
		/// 100 pixels wide, the 13-pixel button fills x 82 to 94 and y 5 to 17.
		/// </summary>
		private const int CloseButtonMargin = 5;

		private const int CloseButtonSize = 13;

		private const int CloseButtonBorderWidth = 1;

		private const int CloseButtonLineWidth = 1;
		private const int CloseButtonLineMargin = 1;

		private const int CloseButtonCrossLineWidth = 2;

		/// <summary>
		/// Written only by DrawCloseButton. Until the first paint it is empty, and an empty
		/// rectangle contains no point, so no hover is detected.
		/// </summary>
		private Rectangle _closeButtonRectangle = new Rectangle();
		private bool _showCloseButton;

		public event EventHandler CloseButtonClicked;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint( e);
			if (ShowCloseButton) DrawCloseButton( e);
		}

		/// <summary>
		/// Any state outside the three cases throws, and this is read during painting.
		/// </summary>
		private Color CloseButtonColor
		{
			get
			{
				switch (CloseButtonState)
				{
					case TabCloseState.Normal:
						return Color.Red;
					case TabCloseState.MouseOver:
						return Color.DarkRed;
					case TabCloseState.DontClose:
						return Color.LightGray;
					default:
						throw new NotSupportedException("This TabCloseState is not implemented");
				}
			}
		}

		/// <summary>
		/// Positions come from the client area, not the clip rectangle, so during a partial repaint
		/// the button is still placed and hit-tested against the label's right and top edges.
		/// </summary>
		private void DrawCloseButton( PaintEventArgs e)
		{
			// Create close button rectangle
			_closeButtonRectangle = new Rectangle(ClientRectangle.Right - CloseButtonSize - CloseButtonMargin, ClientRectangle.Top + CloseButtonMargin, CloseButtonSize, CloseButtonSize);

			// Fill background
			var buttonBrush = new LinearGradientBrush(_closeButtonRectangle, CloseButtonColor, ControlPaint.LightLight(CloseButtonColor), LinearGradientMode.Vertical);
			e.Graphics.FillRectangle(buttonBrush, _closeButtonRectangle);

			// Border
			var borderPen = new Pen(Color.DarkGray, CloseButtonBorderWidth);
			// The outline starts one pixel left of and above the fill and is one pixel larger. In
			// the example above it runs from x 81 to 95 and y 4 to 18, ringing the fill on every
			// side.
			e.Graphics.DrawRectangle(borderPen, ClientRectangle.Right - CloseButtonSize - CloseButtonMargin - CloseButtonBorderWidth, ClientRectangle.Top + CloseButtonMargin - CloseButtonBorderWidth, CloseButtonSize + CloseButtonBorderWidth, CloseButtonSize + CloseButtonBorderWidth);

			// White
			var whitePen = new Pen(Color.White, CloseButtonLineWidth);
			// Inner white frame inset one pixel from the fill: x 83 to 93, y 6 to 16 in the same
			// example.
			e.Graphics.DrawRectangle(whitePen, ClientRectangle.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth, ClientRectangle.Top + CloseButtonMargin + CloseButtonLineMargin, CloseButtonSize - CloseButtonLineWidth - 2, CloseButtonSize - CloseButtonLineWidth - 2);

			// Cross
			var crossPen = new Pen(Color.White, CloseButtonCrossLineWidth);

			// Backslash
			e.Graphics.DrawLine(crossPen, ClientRectangle.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth + 2, ClientRectangle.Top + CloseButtonMargin + CloseButtonLineMargin + 2, ClientRectangle.Right - CloseButtonMargin - 4, ClientRectangle.Top + CloseButtonSize + CloseButtonLineMargin);

			// Slash
			e.Graphics.DrawLine(crossPen, ClientRectangle.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth + 2, ClientRectangle.Top + CloseButtonSize + CloseButtonLineMargin, ClientRectangle.Right - CloseButtonMargin - 4, ClientRectangle.Top + CloseButtonMargin + CloseButtonLineMargin + 2);

			// Tune Backslash
			e.Graphics.FillRectangle(buttonBrush, ClientRectangle.Right - CloseButtonMargin - 4, ClientRectangle.Top + CloseButtonMargin + CloseButtonLineMargin + 2, CloseButtonCrossLineWidth - 1,
				CloseButtonCrossLineWidth - 1);

			// Tune Slash right
			e.Graphics.FillRectangle(buttonBrush, ClientRectangle.Right - CloseButtonMargin - 4, ClientRectangle.Top + CloseButtonSize + CloseButtonLineMargin, CloseButtonCrossLineWidth - 1,
				CloseButtonCrossLineWidth - 1);

			// Tune Slash left
			e.Graphics.FillRectangle(buttonBrush, ClientRectangle.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth + 2, ClientRectangle.Top + CloseButtonSize + CloseButtonLineMargin,
				CloseButtonCrossLineWidth - 1, CloseButtonCrossLineWidth - 1);

			crossPen.Dispose();
			whitePen.Dispose();
			borderPen.Dispose();
			buttonBrush.Dispose();
		}

		#region Event Handlers

		/// <summary>
		/// (0,0) is never inside the button, whose top sits 5 pixels down, so leaving the label
		/// always drops the hover state.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			UpdateMouseOverClose(Point.Empty);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			var bRepaint = false;
			// Repaints only when the hover state flips, not on every move.
			if (UpdateMouseOverClose(e.Location)) bRepaint = true;
			if (bRepaint) Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (CloseButtonState == TabCloseState.MouseOver)
				CloseButtonClicked?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Close Button Logic

		/// <summary>
		/// Returns true only if the state changed. A hidden button always yields Normal, and a
		/// DontClose state is replaced here by Normal or MouseOver.
		/// </summary>
		internal bool UpdateMouseOverClose(Point location)
		{
			var oldState = CloseButtonState;
			CloseButtonState = ShowCloseButton && _closeButtonRectangle.Contains(location) ? TabCloseState.MouseOver : TabCloseState.Normal;
			return oldState != CloseButtonState;
		}

		internal TabCloseState CloseButtonState { get; set; }

		public bool ShowCloseButton
		{
			get => _showCloseButton;
			set
			{
				var repaint = _showCloseButton != value;
				_showCloseButton = value;
				if (repaint) Invalidate();
			}
		}

		#endregion
	}
}
