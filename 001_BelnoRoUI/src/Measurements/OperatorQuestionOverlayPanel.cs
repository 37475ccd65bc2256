/*
 * Shows a message-box-style question on an overlay panel and reports the operator's answer as a
 * DialogResult. The constructor maps a MessageBoxButtons layout onto the panel's accept, cancel
 * and decline buttons, setting their texts, visibility and the result each one yields. When the
 * base panel reports a PanelResult, the mapped DialogResult goes to ChoiceMade subscribers and is
 * then stored for GetResult to poll. Closing raises Closed before the base close handling runs.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.GUI.Extensions;
using DialogResult=System.Windows.Forms.DialogResult;

namespace BelnoRo.UI.Measurements
{
	public sealed partial class OperatorQuestionOverlayPanel : OverlayPanel, IOperatorQuestion
	{
		/// <summary>
		/// Stays None until a button is pressed, which is how GetResult tells "no answer yet" apart
		/// from an answer.
		/// </summary>
		private readonly AtomicEnum<DialogResult> _dialogResult = new AtomicEnum<DialogResult>(DialogResult.None);

		/// <summary>
		/// Defaults give the OK/Cancel/No mapping; the constructor replaces them for layouts that
		/// use Retry, Abort, Ignore or Yes.
		/// </summary>
		private          DialogResult             _acceptResult = DialogResult.OK;
		private          DialogResult             _cancelResult = DialogResult.Cancel;
		private          DialogResult             _declineResult = DialogResult.No;

		public OperatorQuestionOverlayPanel()
			: base()
		{
			InitializeComponent();
		}

		public OperatorQuestionOverlayPanel(string title, string message, MessageBoxButtons buttons, Action<object, DialogResult> callback)
			: this()
		{
			Title = title;
			MessageText = message;

			// Subscribed before any button can be pressed, so the callback receives every choice
			// made on this panel.
			ChoiceMade += callback;

			switch (buttons)
			{
				case MessageBoxButtons.OK:
					AcceptText = BelnoRo.Text.Strings.GeneralOK;
					CancelEnabled = CancelVisisble = false;
					DeclineVisisble = DeclineEnabled = false;
					break;
				case MessageBoxButtons.OKCancel:
					AcceptText = BelnoRo.Text.Strings.GeneralOK;
					CancelText = BelnoRo.Text.Strings.Cancel;
					DeclineVisisble = DeclineEnabled = false;
					break;
				// All three buttons stay visible here: Retry accepts, Abort cancels and Ignore
				// declines.
				case MessageBoxButtons.AbortRetryIgnore:
					AcceptText = BelnoRo.Text.Strings.Retry;
					_acceptResult = DialogResult.Retry;
					CancelText = BelnoRo.Text.Strings.Abort;
					_cancelResult = DialogResult.Abort;
					DeclineText = BelnoRo.Text.Strings.Ignore;
					_declineResult = DialogResult.Ignore;
					break;
				case MessageBoxButtons.YesNoCancel:
					AcceptText = BelnoRo.Text.Strings.Yes;
					_acceptResult = DialogResult.Yes;
					DeclineText = BelnoRo.Text.Strings.No;
					CancelText = BelnoRo.Text.Strings.Cancel;
					break;
				case MessageBoxButtons.YesNo:
					AcceptText = BelnoRo.Text.Strings.Yes;
					_acceptResult = DialogResult.Yes;
					DeclineText = BelnoRo.Text.Strings.No;
					CancelEnabled = CancelVisisble = false;
					break;
				case MessageBoxButtons.RetryCancel:
					AcceptText = BelnoRo.Text.Strings.Retry;
					_acceptResult = DialogResult.Retry;
					CancelText = BelnoRo.Text.Strings.Cancel;
					DeclineEnabled = DeclineVisisble = false;
					break;
				default:
					// Any button layout not listed above is rejected, so the constructor never
					// leaves the buttons half configured.
					throw new ArgumentOutOfRangeException(nameof(buttons), buttons, null);
			}
		}

		public string MessageText
		{
			get { return lbMessage.Text; }
			set { lbMessage.Text = value; }
		}

		public event Action<object, DialogResult> ChoiceMade;
		public event Action<object, EventArgs>    Closed;

		public override void Close()
		{
			this.RunOnGuiAsync(() => base.Close());
		}

		protected override void OnClosed()
		{
			Closed?.Invoke(this, EventArgs.Empty);
			base.OnClosed();
		}

		protected override void OnPanelResultReceived(PanelResult result)
		{
			base.OnPanelResultReceived(result);

			switch (result)
			{
				case PanelResult.Accept:
					// Handlers run before the result is stored, so a handler that calls GetResult
					// still gets false.
					ChoiceMade?.Invoke(this, _acceptResult);
					_dialogResult.Set(_acceptResult);
					break;
				case PanelResult.Cancel:
					ChoiceMade?.Invoke(this, _cancelResult);
					_dialogResult.Set(_cancelResult);
					break;
				case PanelResult.Decline:
					ChoiceMade?.Invoke(this, _declineResult);
					_dialogResult.Set(_declineResult);
					break;
				default:
					throw new NotSupportedException("Cannot handle PanelResult: " + result);
			}
		}

		public bool GetResult(out DialogResult result)
		{
			// Returns false while the stored value is still None, for example before any button
			// has been pressed.
			result = (DialogResult)_dialogResult;
			return result != DialogResult.None;
		}

		internal override int ZIndexOrder
		{
			get { return 10; }
		}
	}
}
