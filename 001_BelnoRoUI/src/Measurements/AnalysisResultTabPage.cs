/*
 * Shows one battery slot's analysis results as a closable tab, with an inner results control
 * filling the page. A page is built either from a list item, which then supplies the slot, warning
 * state and message level, or from a bare slot with an optional file name for a file view. The
 * page's click events are passed straight through to the inner control. Each slot state change
 * updates the tab icon, colours and inner control. Closing or disposing either the page or the
 * inner control disposes both.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Annotations;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic;
using BelnoRo.Logic.StateMachine;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Measurements
{
    internal sealed class AnalysisResultTabPage : TabPageEx
    {
        [NotNull]
        public MeasurementSlotListItem ListViewItem { get; }

        [NotNull]
        public AnalysisResultsInsideTab InsideControl { get; }

        [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
        public IBatterySlot BatterySlot => ListViewItem?.BatterySlot ?? _batterySlot;

        private readonly string _fileName;
        [NotNull]private readonly IBatterySlot _batterySlot;

        public string UniqueIdentifier { get; }

        /// <summary>
        /// Subscriptions are stored on the inner control, so the page keeps no handler list of its
        /// own.
        /// </summary>
        public event EventHandler StartClicked
        {
            add => InsideControl.StartClicked += value;
            remove => InsideControl.StartClicked -= value;
        }
        public event EventHandler StopClicked
        {
            add => InsideControl.StopClicked += value;
            remove => InsideControl.StopClicked -= value;
        }
        public event EventHandler ChargeBatteryClicked
        {
            add => InsideControl.ChargeBatteryClicked += value;
            remove => InsideControl.ChargeBatteryClicked -= value;
        }
        public event EventHandler QuickTestClicked
        {
            add => InsideControl.QuickTestClicked += value;
            remove => InsideControl.QuickTestClicked -= value;
        }

        public bool IsDemoTab => BatterySlot.IsDemoSlot;

        /// <summary>
        /// True only when the second constructor received a non-null file name.
        /// </summary>
        public bool IsFileView => _fileName != null;

        public bool CanUpload => ResultFilePath != null;

        public string ResultFilePath => BatterySlot.ResultFile;

        /// <summary>
        ///     Initializes tab
        /// </summary>
        /// <param name="id">unique id for this tab. must not be null or empty</param>
        /// <param name="item">Device identifier.</param>
        public AnalysisResultTabPage([NotNull] string id, MeasurementSlotListItem item)
        {
            ShowCloseButton = true;

            // Only this constructor sets ListViewItem; _batterySlot stays unset here and
            // BatterySlot reads through the item.
            ListViewItem = item;
            UniqueIdentifier = id;

            InsideControl = new AnalysisResultsInsideTab(this);
            Controls.Add(InsideControl);
            InitializeComponent();

            UpdateBatterySlotState(item.BatterySlot, false);
            InsideControl.Disposed += OnDispose;
            // Sets the initial icon and colours from the item's current state before the item is
            // linked to the page.
            BatterySlotStateChanged(item.CurrentState);

            item?.SetTabPage(this);
        }

        /// <summary>
        ///     Initializes tab
        /// </summary>
        /// <param name="id">unique id for this tab. must not be null or empty</param>
        /// <param name="slot">BatterySlot that belongs to this page</param>
        /// <param name="fileName">optional data for a dummy page</param>
        public AnalysisResultTabPage([NotNull] string id, [NotNull] IBatterySlot slot, [CanBeNull] string fileName)
        {
            ShowCloseButton = true;
            _batterySlot = slot;
            UniqueIdentifier = id;

            InsideControl = new AnalysisResultsInsideTab(this);
            Controls.Add(InsideControl);
            InitializeComponent();

            UpdateBatterySlotState(BatterySlot, false);
            InsideControl.Disposed += OnDispose;
            BatterySlotStateChanged(slot.CurrentGUIState);

            _fileName = fileName;
            // For a file view, the file name replaces the slot name set above, and the page is
            // made closable with a fixed icon.
            if (fileName == null) return;
            Text = fileName;
            CanClose = true;
            ImageIndex = 16; // magic number icon
        }

        internal void UpdateBatterySlotState([NotNull] IBatterySlot slot, bool blockClose)
        {
            Name = slot.Name;
            Text = slot.Name;

            CanClose = !slot.IsBusy | blockClose;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // AnalysisResultTabPage
            // 
            Margin = new Padding(0);
            SizeChanged += AnalysisResultTabPage_ResizeEnd;
            UseVisualStyleBackColor = true;
            ResumeLayout(false);
        }

        /// <summary>
        /// Refreshes the caption only; Name keeps whatever UpdateBatterySlotState last set.
        /// </summary>
        internal void SlotNameChanged()
        {
            Text = BatterySlot.Name;
        }

        private void AnalysisResultTabPage_ResizeEnd(object sender, EventArgs e)
        {
            // Keeps the inner control the same size as the page on every size change.
            InsideControl.Size = Size;
        }

        internal void BatterySlotStateChanged(GuiBatteryState state)
        {
            // Warning flag and highest message type come from the list item when there is one,
            // otherwise from the slot and its message log.
            var warning = ListViewItem?.HasWarning ?? BatterySlot.HasWarning;

            var type = ListViewItem?.HighestMessageType ??
                       BatterySlot.Results.SlotMessageLog.Max(m => m.Type);

            // Uses the list item's static helper, so the tab and the list show the same state
            // icon.
            ImageIndex = MeasurementSlotListItem.GetStateImageIndex(state, warning, BatterySlot);

            InsideControl.BatterySlotStateChanged(state);
            ChangeColor(type.GetForeColor(), type.GetBackColor());
            // Repaints the parent so the tab header shows the new icon and colours.
            Parent?.Invalidate();
        }

        public void ResetZoom() => InsideControl.ResetZoom();

        public bool IsZoomed => InsideControl.IsZoomed;

        public void AnalysisStarted()
        {
            // The tab stays open while an analysis runs; finishing or aborting makes it closable
            // again.
            CanClose = false;
        }

        public void AnalysisFinished()
        {
            CanClose = true;
        }

        public void AnalysisAborted()
        {
            CanClose = true;
        }

        /// <summary>
        /// Disposing the inner control also disposes the page; the Dispose override stops the
        /// repeat call.
        /// </summary>
        public void OnDispose(object sender, EventArgs args)
        {
            Dispose();
        }

        /// <summary>
        /// A call made while the page disposes (from its inside control's Disposed event or the tab
        /// control's ControlRemoved) returns at once, as on Windows; Mono's Control.Dispose would
        /// dispose the page again, and with it the inside control, until the stack overflows.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Disposing) return;
            base.Dispose(disposing);
        }

        /// <inheritdoc />
        public override void OnClosePressed()
        {
            Dispose();
            // Clears the list item's link so it no longer points at the disposed page.
            ListViewItem?.SetTabPage(null); // because close button is only for dynamic pages/
        }

        public bool TryClose()
        {
            // Returns false without disposing when the close state forbids closing; otherwise it
            // closes the tab just as the close button does.
            if (CloseButtonState == TabCloseState.DontClose) return false;
            OnClosePressed();
            return true;
        }
    }
}
