/*
 * Shows an overlay explaining why a measurement cannot proceed, with one ErrorSolutionItemView for
 * each error that carries solutions, and turns the user's answer into an ErrorSolutionResponse.
 * ShowPanelDialog builds the panel through the private constructor. That constructor replaces the
 * designer's single item view with generated views stacked vertically, and OnResize keeps their
 * widths matched to the inner panel. When the base panel reports a result, ChoiceMade maps Accept
 * to RestartTest and Decline to StopTest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    /**
     * Error Solution OverlayPanel
     * This panel show when there have problem.
     * It show some information of why the measurement can't be proceed.
     */
    public sealed partial class ErrorSolutionsOverlayPanel : OverlayPanel
    {
        public event Action<object, ErrorSolutionResponse> ChoiceMade;
        private readonly List<ErrorSolutionItemView> _solutions = new List<ErrorSolutionItemView>();
        private const int SpaceOutline = 16;

        public ErrorSolutionsOverlayPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The designer-placed item view is only a position template: it is taken out of the panel,
        /// and its X and starting Y place the generated views. Errors whose Solutions is null get
        /// no view.
        /// </summary>
        private ErrorSolutionsOverlayPanel(ErrorSolutionCollection collection) : this()
        {
            ErrorSolutionItemView reference = errorSolutionItemView;
            this.InnerPanel.Controls.Remove(reference);

            int yOff = reference.Location.Y;
            foreach (var error in collection)
            {
                if (error.Solutions != null)
                {
                    ErrorSolutionItemView control = new ErrorSolutionItemView(error)
                    {
                        Location = new Point(reference.Location.X, yOff)
                    };

                    _solutions.Add(control);
                    this.InnerPanel.Controls.Add(control);
                    // Each next view starts below the previous one plus SpaceOutline; a view at Y
                    // 10 with height 50 puts the next one at 76.
                    yOff = control.Location.Y + control.Size.Height + SpaceOutline;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            foreach (ErrorSolutionItemView control in this.InnerPanel.Controls.Cast<Control>()
                .OfType<ErrorSolutionItemView>())
            {
                // Every item view in the inner panel is made as wide as the panel minus its left
                // and right margins.
                control.Width = this.InnerPanel.Width - this.InnerPanel.Margin.Left - this.InnerPanel.Margin.Right;
            }
        }

        protected override void OnPanelResultReceived(PanelResult result)
        {
            base.OnPanelResultReceived(result);

            switch (result)
            {
                case PanelResult.Accept:
                    ChoiceMade?.Invoke(this, ErrorSolutionResponse.RestartTest);
                    break;

                case PanelResult.Decline:
                    ChoiceMade?.Invoke(this, ErrorSolutionResponse.StopTest);
                    break;

                default:
                    // Any result other than Accept or Decline throws here.
                    throw new NotSupportedException("Cannot handle PanelResult: " + result);
            }
        }

        public static ErrorSolutionsOverlayPanel ShowPanelDialog(Control parent, ErrorSolutionCollection errors,
            string lastError, bool canCharge, Action<object, ErrorSolutionResponse> callback = null)
        {
            var control = new ErrorSolutionsOverlayPanel(errors)
            {
                Title = lastError,
                CancelVisisble = false,
                AcceptEnabled = canCharge
            };

            // The handler is attached before ShowPanel, so it is in place before the user can
            // answer.
            if (callback != null)
                control.ChoiceMade += callback;

            control.ShowPanel(parent);
            return control;
        }
    }
}
