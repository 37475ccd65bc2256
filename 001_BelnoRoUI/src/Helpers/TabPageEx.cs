/*
 * A TabPage that carries its own drawing state for an owner-drawn parent: text and tab colours, a
 * close button state and location, an icon and a flag telling the parent whether to paint a custom
 * background. Each state change calls a private Invalidate that repaints the parent control, which
 * does the drawing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
	internal class TabPageEx : TabPage
	{
		private ContextMenu ctxtMenu;

		public Color TabColor { get; private set; } = Color.Black;

		public Color TextColor { get; private set; } = Color.Black;

		/// <summary>
		/// The page is added to the given container, so it is disposed along with it.
		/// </summary>
		public TabPageEx(IContainer container)
		{
			container.Add(this);
			this.InitializeComponent();
		}

		public TabPageEx() : base()
		{
			this.InitializeComponent();
		}

		public virtual void OnClosePressed()
		{
			// virtual member to be overridden
		}

		public void ResetColor()
		{
			this.MustChangeBackground = false;
			this.TabColor = Color.Black;
			this.TextColor = Color.Black;
			this.Invalidate();
		}

		public void ChangeColor(Color color, Color backColor)
		{
			// Compares against the raw arguments, so passing Color.Empty again still repaints,
			// because the stored value is then a system colour.
			if (this.TextColor == color && this.TabColor == backColor)
				return;

			// Color.Empty is mapped to the system control text and control colours.
			this.TextColor = (color == Color.Empty) ? SystemColors.ControlText : color;
			this.TabColor = (backColor == Color.Empty) ? SystemColors.Control : backColor;
			this.MustChangeBackground = true;
			this.Invalidate();
		}

		private void Invalidate()
		{
			// Repaints the parent control, not the page; it does nothing while the page has no
			// parent.
			this.Parent?.Invalidate();
		}

		[SuppressMessage("Microsoft.Style", "IDE1006:Naming", Justification = "Need to rename this property later on")]
		public bool MustChangeBackground { get; private set; }

		public bool ShowCloseButton { get; set; }

		public bool ShowFadeImageWhenNotSelected { get; set; }

		internal TabCloseState CloseButtonState { get; set; }

		internal Image IconImage { get; set; }

		public bool CanClose
		{
			set
			{
				this.CloseButtonState = (value) ? TabCloseState.Normal : TabCloseState.DontClose;
				this.Invalidate();
			}
		}

		internal Rectangle CloseButtonLocation { get; set; }

		public bool Enabled
		{
			get => base.Enabled;
			set
			{
				base.Enabled = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Returns true only when the state changes between Normal and MouseOver, so the caller can
		/// repaint only then; pages set to DontClose never change state here.
		/// </summary>
		internal bool UpdateMouseOverClose(Point location)
		{
			if (this.CloseButtonState == TabCloseState.DontClose)
				return false;

			TabCloseState oldState = this.CloseButtonState;
			this.CloseButtonState = (this.CloseButtonLocation.Contains(location)) ? TabCloseState.MouseOver : TabCloseState.Normal;
			return (oldState != this.CloseButtonState);
		}

		private void InitializeComponent()
		{
			this.ShowCloseButton = false;
		}

		public override string Text
		{
			// Reading Text gives back the stored value with trailing spaces added, so a value that
			// is set is not read back unchanged.
			get => base.Text + "                ";
			set => base.Text = value;
		}

		public ContextMenu Menu
		{
			// Only stored here; this class never attaches it to the control.
			get => this.ctxtMenu;
			set => this.ctxtMenu = value;
		}

	}

}
