/*
 * A tab control that draws its own headers: an optional page colour, an image on a framed white
 * square, bold text for the selected page, grey text for disabled pages, and a close button for
 * pages that ask for one. Drawing stores each button's rectangle on its TabPageEx, and mouse moves
 * update every page's hover state against those rectangles. A mouse down removes each hovered
 * page, after an optional confirmation, and raises OnClose with that page's former index.
 * ExtendedTabPages casts every page, so all pages must be TabPageEx.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;

namespace BelnoRo.UI.Helpers
{
	internal class TabCtlEx : TabControl
	{
		public delegate void OnHeaderCloseDelegate( object sender, CloseEventArgs e);
		/// <summary>
		/// Raised before the page is removed, so the index in CloseEventArgs still names it in
		/// TabPages.
		/// </summary>
		public event OnHeaderCloseDelegate OnClose;

		private Container _components;
		private const int TextMarginLeft = 5;

		private const int CloseButtonMargin = 5;

		private const int CloseButtonSize = 13;

		private const int CloseButtonBorderWidth = 1;

		private const int CloseButtonLineWidth = 1;
		private const int CloseButtonLineMargin = 1;

		private const int CloseButtonCrossLineWidth = 2;


		public TabCtlEx()
		{
			this.InitializeComponent();
		}

		protected override CreateParams CreateParams => base.CreateParams;

		/// <summary>
		/// Gets and sets whether or not to show a confirm MessageBox
		/// when the CloseButton is pressed
		/// </summary>
		public bool ConfirmOnClose { get; set; }

		/// <summary>
		/// When called off the UI thread, it posts itself to the control's thread with BeginInvoke
		/// and returns, and disposal then happens there.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!InvokeRequired)
			{
				if (disposing) _components?.Dispose();
				base.Dispose(disposing);
			}
			else BeginInvoke(new Action<bool>(Dispose), disposing);
		}

		/// <summary>
		/// Headers are requested at 230 by 24 pixels; at 24 high, the 13-pixel close button placed
		/// 5 pixels down ends at 18, inside the header.
		/// </summary>
		private void InitializeComponent()
		{
			this._components = new System.ComponentModel.Container();
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.ItemSize = new System.Drawing.Size(230, 24);
			this.TabStop = false;
		}

		/// <summary>
		/// Builds a new array on every call, so it is a snapshot that removing pages does not
		/// change.
		/// </summary>
		public TabPageEx[] ExtendedTabPages => this.TabPages.Cast<TabPageEx>().ToArray();

		public int SpecialImageOffset { get; set; }

		#region Events

		protected override void OnSelecting(TabControlCancelEventArgs e)
		{
			// A disabled page cannot be selected; the selection change is cancelled. A form that a
			// modal dialog disables leaves its pages selectable, as on Windows (Mono clears the
			// form's Enabled, which its pages then report; Windows disables only its window).
			if (e.TabPage?.Enabled == false && FindForm()?.Enabled != false)
			{
				e.Cancel = true;
				return;
			}
			base.OnSelecting(e);
		}

		/// <summary>
		/// Paints the header in layers: base drawing and focus rectangle, an optional background
		/// colour over the whole bounds, the image, the text shifted right by the image's width,
		/// then the close button on top. An index that no longer names a page, or a null reference,
		/// silently ends the drawing of that header.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			try
			{
				base.OnDrawItem(e);
				e.DrawFocusRectangle();
				if (this.ExtendedTabPages[e.Index].MustChangeBackground)
					e.Graphics.FillRectangle(new SolidBrush(this.ExtendedTabPages[e.Index].TabColor), e.Bounds);

				var offset = DrawImage(e);
				DrawText(e, offset);

				if (ExtendedTabPages[e.Index].ShowCloseButton) DrawCloseButton( e, GetCloseButtonColor(e.Index));
			}
			catch (IndexOutOfRangeException)
			{
			}
			catch (NullReferenceException)
			{
			}
		}

		private int DrawImage( DrawItemEventArgs e)
		{
			// With SpecialImageOffset 6, halfOffset is 6. An unselected page with ImageIndex 2
			// draws image 5 (2 + 6/2), while the selected page or an index of 6 or more draws its
			// own index. When SpecialImageOffset is 0, the image count is used instead.
			var halfOffset = SpecialImageOffset > 0 ? SpecialImageOffset : ImageList?.Images.Count ?? 0;
			var offset = 0;
			if (ImageList != null && ExtendedTabPages[e.Index].ImageIndex >= 0 && ExtendedTabPages[e.Index].ImageIndex < ImageList.Images.Count)
			{
				var imageOffset = ExtendedTabPages[e.Index].ImageIndex >= halfOffset || TabPages[e.Index] == SelectedTab ? 0 : halfOffset/2;
				// Centres the image vertically: a 24-pixel header with 16-pixel images gives 4.
				var yOffset = (e.Bounds.Height - ImageList.ImageSize.Height)/2;
				// Returned so DrawText starts after the image and its margin; stays 0 when no
				// valid image is drawn.
				offset = ImageList.ImageSize.Width + TextMarginLeft;
				e.Graphics.FillRectangle(new SolidBrush(Color.White), e.Bounds.Left + TextMarginLeft, e.Bounds.Top + yOffset, ImageList.ImageSize.Width, ImageList.ImageSize.Height);
				var blackPen = new Pen(Color.Black, 1);
				// The black frame sits one pixel outside the white square on every side.
				e.Graphics.DrawRectangle(blackPen, e.Bounds.Left + TextMarginLeft - 1, e.Bounds.Top + yOffset - 1, ImageList.ImageSize.Width + 1, ImageList.ImageSize.Height + 1);
				ImageList.Draw(e.Graphics, new Point(e.Bounds.Left + TextMarginLeft, e.Bounds.Top + yOffset), ExtendedTabPages[e.Index].ImageIndex + imageOffset);
			}
			return offset;
		}

		private void DrawText( DrawItemEventArgs e, int extraOffset)
		{
			var tabFont = Font;
			if (TabPages[e.Index] == SelectedTab)
				tabFont = new Font(Font, FontStyle.Bold);
			var tabColor = TabPages[e.Index].Enabled ? ExtendedTabPages[e.Index].TextColor : SystemColors.GrayText;
			// Vertical centring uses the regular font's height even when the text is drawn bold.
			e.Graphics.DrawString(ExtendedTabPages[e.Index].Text, tabFont, new SolidBrush(tabColor), e.Bounds.Left + TextMarginLeft + extraOffset, e.Bounds.Top + (e.Bounds.Height/2 - Font.Height/2));
		}

		private void DrawCloseButton( DrawItemEventArgs e, Color closeButtonColor)
		{
			// Create close button rectangle
			var buttonRectangle = new Rectangle(e.Bounds.Right - CloseButtonSize - CloseButtonMargin, e.Bounds.Top + CloseButtonMargin, CloseButtonSize, CloseButtonSize);

			// Fill background
			var buttonBrush = new LinearGradientBrush(buttonRectangle, closeButtonColor, ControlPaint.LightLight( closeButtonColor), LinearGradientMode.Vertical);

			// Store close button location
			ExtendedTabPages[e.Index].CloseButtonLocation = buttonRectangle;
			e.Graphics.FillRectangle(buttonBrush, buttonRectangle);

			// Border
			var borderPen = new Pen(Color.DarkGray, CloseButtonBorderWidth);
			e.Graphics.DrawRectangle(borderPen, e.Bounds.Right - CloseButtonSize - CloseButtonMargin - CloseButtonBorderWidth, e.Bounds.Top + CloseButtonMargin - CloseButtonBorderWidth, CloseButtonSize + CloseButtonBorderWidth, CloseButtonSize + CloseButtonBorderWidth);

			// White
			var whitePen = new Pen(Color.White, CloseButtonLineWidth);
			e.Graphics.DrawRectangle(whitePen, e.Bounds.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth, e.Bounds.Top + CloseButtonMargin + CloseButtonLineMargin, CloseButtonSize - CloseButtonLineWidth - 2,
				CloseButtonSize - CloseButtonLineWidth - 2);

			// Cross
			var crossPen = new Pen(Color.White, CloseButtonCrossLineWidth);

			// Backslash
			e.Graphics.DrawLine(crossPen, e.Bounds.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth + 2, e.Bounds.Top + CloseButtonMargin + CloseButtonLineMargin + 2, e.Bounds.Right - CloseButtonMargin - 4,
				e.Bounds.Top + CloseButtonSize + CloseButtonLineMargin);

			// Slash
			e.Graphics.DrawLine(crossPen, e.Bounds.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth + 2, e.Bounds.Top + CloseButtonSize + CloseButtonLineMargin, e.Bounds.Right - CloseButtonMargin - 4,
				e.Bounds.Top + CloseButtonMargin + CloseButtonLineMargin + 2);

			// Tune Backslash
			e.Graphics.FillRectangle(buttonBrush, e.Bounds.Right - CloseButtonMargin - 4, e.Bounds.Top + CloseButtonMargin + CloseButtonLineMargin + 2, CloseButtonCrossLineWidth - 1, CloseButtonCrossLineWidth - 1);

			// Tune Slash right
			e.Graphics.FillRectangle(buttonBrush, e.Bounds.Right - CloseButtonMargin - 4, e.Bounds.Top + CloseButtonSize + CloseButtonLineMargin, CloseButtonCrossLineWidth - 1, CloseButtonCrossLineWidth - 1);

			// Tune Slash left
			e.Graphics.FillRectangle(buttonBrush, e.Bounds.Right - CloseButtonSize - CloseButtonMargin + CloseButtonLineWidth + 2, e.Bounds.Top + CloseButtonSize + CloseButtonLineMargin, CloseButtonCrossLineWidth - 1, CloseButtonCrossLineWidth - 1);

			crossPen.Dispose();
			whitePen.Dispose();
			borderPen.Dispose();
			buttonBrush.Dispose();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			var bInvalidate = false;

			foreach (var tab in this.ExtendedTabPages)
			{
				// Passes (0,0) to every page; a single repaint covers any page whose state
				// changed.
				if (tab.UpdateMouseOverClose(Point.Empty)) bInvalidate = true;
			}

			if (bInvalidate) Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			var bInvalidate = false;

			foreach (var tab in this.ExtendedTabPages)
			{
				if (tab.UpdateMouseOverClose(e.Location)) bInvalidate = true;
			}

			if (bInvalidate) this.Invalidate();
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Selects the clicked tab first, as Windows does before this runs (under Mono the
			// base selects the tab).
			base.OnMouseDown(e);
			// ExtendedTabPages is a snapshot, so removing pages inside the loop is allowed. Every
			// page whose state is MouseOver is closed unless confirmation is refused.
			foreach (var tab in this.ExtendedTabPages)
			{
				if (tab.CloseButtonState != TabCloseState.MouseOver) continue;

				if (ConfirmOnClose && !MayCloseTab(tab)) continue;

				this.RemoveTab(tab);
			}
		}

		/// <summary>
		/// Only Yes returns true; No and Cancel both keep the page.
		/// </summary>
		private static bool MayCloseTab(TabPage tabPage) => MessageBox.Show(Core.Utils.Format("Are you sure you want to close tab page '{0}'?", tabPage.Text.TrimEnd()), "Close tab page?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes;

		private void RemoveTab(TabPage tabPage)
		{
			// Taken before removal, and -1 if the page is not in the collection.
			var index = TabPages.IndexOf(tabPage);
			try
			{
				((TabPageEx) tabPage).OnClosePressed();
			}
			catch (Exception)
			{
			}

			// Errors from the page's own close handling are swallowed above, so the event is still
			// raised and the page still removed.
			OnClose?.Invoke(this, new CloseEventArgs(index));
			this.TabPages.Remove(tabPage);
			// Windows selects and shows the first page once the selected one is removed; Mono keeps
			// the index, which then names a page that it doesn't show.
			if (SelectedTab?.Visible == false)
			{
				// Passing through -1 makes the assignment of 0 a real change even if the index is
				// already 0.
				SelectedIndex = -1;
				SelectedIndex = 0;
			}
		}

		#endregion

		#region Close Button Logic

		/// <summary>
		/// An unknown state throws NotSupportedException, which OnDrawItem does not catch.
		/// </summary>
		private Color GetCloseButtonColor(int tabIndex)
		{
			var closeButtonState = ExtendedTabPages[tabIndex].CloseButtonState;
			switch (closeButtonState)
			{
				case TabCloseState.Normal:
					return Color.Red;
				case TabCloseState.MouseOver:
					return Color.DarkRed;
				case TabCloseState.DontClose:
					return Color.LightGray;
				default:
					throw new NotSupportedException(string.Format("This TabCloseState is not implemented: {0}", closeButtonState));
			}
		}

		#endregion

		/// <summary>
		/// Null when no page is selected; throws if the selected page is not a TabPageEx.
		/// </summary>
		public TabPageEx SelectedTabPageEx => (TabPageEx) SelectedTab;
	}

	/// <summary>
	/// TabIndex carries the page's index from before its removal.
	/// </summary>
	internal class CloseEventArgs : EventArgs
	{
		public CloseEventArgs(int nTabIndex)
		{
			this.TabIndex = nTabIndex;
		}

		public int TabIndex { get; set; }
	}
}
