/*
 * Shows one battery slot as a row in a WinForms ListView and acts as that slot's IAnalysisDisplay.
 * The slot calls the IAnalysisDisplay methods, and each one is passed through the list view's
 * RunOnGui or RunOnGuiAsync. It then changes the row's state text, colour and icon, or hands the
 * work to the attached result tab control. SetBatterySlot registers the item with its slot,
 * Dispose unregisters it, and SetTabPage attaches or detaches the result tab. While no tab is
 * attached, progress monitors and operator questions can't be shown, so the row icon falls back to
 * an hourglass or a question mark.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Data;
using System.Windows.Forms;
using System.Drawing;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Measurements;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.StateMachine;
using BelnoRo.UI.Helpers;
using System;
using System.Linq;

namespace BelnoRo.UI.Measurements
{
	/// <summary>
	/// Every IAnalysisDisplay callback goes through ListView?.RunOnGui or RunOnGuiAsync. While the
	/// item is not in a ListView, those callbacks do nothing, and the two that return a value
	/// return null.
	/// </summary>
	internal class MeasurementSlotListItem: ListViewItem, IDisposable, IJalmetecCommands, IAnalysisDisplay
	{
		/// <summary>
		/// Set when AskOperatorQuestion found no tab control to show the question. UpdateIcon then
		/// shows the question mark. Only SetTabPage clears it.
		/// </summary>
		private bool _operatorQuestionPending = false;
		/// <summary>
		/// Set when CreateProgressMonitor found no tab control. UpdateIcon shows the hourglass
		/// unless a question is also pending, since the question mark takes priority.
		/// </summary>
		private bool _progressMonitorPending = false;
		/// <summary>
		/// When false, SetStateTextAndColor removes the row from its list while the state is
		/// Disconnected.
		/// </summary>
		private bool _visibleWhenDisconnected = true;
		/// <summary>
		/// Local warning latch, taken from the slot in SetBatterySlot or raised by
		/// MessageLogUpdated. Only ResetWarning clears it, so a restore that hooks a new slot can't
		/// lower it.
		/// </summary>
		private bool _hasWarning = false;
		private AnalysisResultTabPage _tabPage;
		private AnalysisResultsInsideTab _tabControl;

		public event EventHandler<FsmCommandUpdatedEventArgs> PossibleCommandsChanged;

		/// <summary>
		/// This event is raised when the slot wants to start an analysis.
		/// </summary>
		public event Action<MeasurementSlotListItem> RequestAnalysisStart;

		/// <summary>
		/// The columns of the list view item.
		/// </summary>
		private enum Column: int
		{
			/// <summary>
			/// The values are SubItems indexes and must match the order of the strings passed to
			/// the base constructor.
			/// </summary>
			SlotID       = 0,
			Name         = 1,
			State        = 2,
		}

		/// <summary>
		/// The State column starts empty. When SetBatterySlot runs here, the item is not yet in a
		/// ListView, so its Init text is not drawn and SetStateTextAndColor returns false. The
		/// first text appears on a later state update.
		/// </summary>
		public MeasurementSlotListItem( IBatterySlot slot, ListViewGroup group ):
 			base( new[] {
				slot.ChannelString, 
				slot.Name,
				"",
			})
		{
			SetBatterySlot( slot );
			DeviceName = group.Header;

			// StateImageIndex starts at image 0. Setting Group only assigns the group; it does not
			// add the item to a list.
			StateImageIndex = 0;
			Group = group;

		}

		internal void SetBatterySlot( IBatterySlot slot )
		{
			// A plain hook uses a Cold restore for the tab control.
			this.SetBatterySlot( slot, RestoreType.Cold );
		}
		/// <summary>
		/// FullReset also passes this overload to the slot as a callback, so it must accept any
		/// slot the reset hands back.
		/// </summary>
		internal void SetBatterySlot( IBatterySlot slot, RestoreType restoreType )
		{
			// The slot is stored before the warning copy and the Init text. UpdateStateText and
			// GetStateString read BatterySlot, so they need it set first.
			BatterySlot = slot;
			// Copies the slot's current warning into the local latch. Since HasWarning ORs both
			// values, a warning seen before the hook stays visible.
			_hasWarning = slot.HasWarning;

			// Update state of the MeasurementSlotListItem 
			UpdateStateText( GuiBatteryState.Init );

			// Let the slot know that we are listening in on it.
			slot.SetAnalysisDisplay( this );

			// Update name, in case it changed in between.
			Name = slot.Name;

			// clear all the data in the data control
			_tabControl?.HookBatterySlot(slot, restoreType);
		}

		internal void Restore()
		{
			// Forces a full redraw of the slot's current state, even if CurrentState already
			// equals it.
			this.displayCurrentState(this.BatterySlot.CurrentGUIState, true);
		}

		/// <summary>
		/// Sets the text and colour, then computes the icon from the state and the warnings.
		/// Without a tab page, UpdateIcon may swap that icon for a pending question or hourglass.
		/// With a tab page, the page is told the new state instead.
		/// </summary>
		private void displayCurrentState(GuiBatteryState state, bool forceUpdate)
		{
			// Do not update the GUI if the state asks to update and the state didn't change and we do not want to spoof.
			if (this.CurrentState == state && !forceUpdate)
				return;

			this.CurrentState = state;
			UpdateStateText(state);
			var stateImage = this.GetStateImageIndex(state);
			// Both indexes are always set to the same value, so the row shows one image whatever
			// view the list uses.
			this.StateImageIndex = this.ImageIndex = stateImage;

			if (this._tabPage == null)
			{
				// Passing -1 keeps the index just computed, unless a pending flag overrides it.
				UpdateIcon(-1);
			}

			// Update the Tab page for the GUI.
			this._tabPage?.BatterySlotStateChanged(state);

			// Request an invalidate in order to update the StateImage.
			ListView?.Invalidate();
		}

		private void SortListView()
		{
			// The column is passed by ref to UIHelpers.SortListView, so this local copy keeps the
			// enum itself untouched.
			int column = (int)Column.Name;

			UIHelpers.SortListView( ref column, 0, ListView);
		}

		/// <summary>
		/// Only detaches this item from the slot's callbacks. It does not remove the row from its
		/// ListView.
		/// </summary>
		public void Dispose()
		{
			BatterySlot.SetAnalysisDisplay(null);
		}
		/// <summary>
		/// Attaching and clearing must alternate. Attaching twice, or clearing twice, throws
		/// InvalidOperationException.
		/// </summary>
		internal void SetTabPage( AnalysisResultTabPage tabPage )
		{
			if ( tabPage != null && _tabPage != null )
				throw new InvalidOperationException("Can't set a tab page while we already have one");
			if ( tabPage == null && _tabPage == null )
				throw new InvalidOperationException("Can't clear a tab page while we have none");

			// Assigning or clearing the tab page resets the pending lights.
			_tabPage = tabPage;
			// Null when clearing, so every later callback that forwards to the tab control becomes
			// a no-op.
			_tabControl = tabPage?.InsideControl;
			_operatorQuestionPending = false;     
			_progressMonitorPending = false;     
		}
		public IBatterySlot BatterySlot { get; private set; }
		public GuiBatteryState CurrentState { get; private set; }

		/// <summary>
		/// Returns the text shown in the columns in the list of devices
		/// </summary>
		public String SlotIDString { get { return this.SubItems[(int)Column.SlotID].Text; } private set { this.SubItems[(int)Column.SlotID].Text = value; } }
		public String AnalysisName { get { return this.SubItems[(int)Column.Name].Text; } private set { this.SubItems[(int)Column.Name].Text = value; } }
		public String StateString  { get { return this.SubItems[(int)Column.State].Text; } private set { this.SubItems[(int)Column.State].Text = value; } }
		public String DeviceName { get; set; }
		public MainForm MainForm { get; set; }
		public MessageType HighestMessageType { get; private set; }
		/// <summary>
		/// Busy means the slot currently allows Stop. It is false when the slot or its command set
		/// is null.
		/// </summary>
		public bool IsBusy => BatterySlot?.AllowedCommands?.CanStop == true;
		/// <summary>
		/// Each Can* property reads the slot's allowed-command set and yields false when the slot
		/// or that set is null.
		/// </summary>
		public bool CanStartAnalysis => BatterySlot?.AllowedCommands?.CanStartAnalysis ?? false;
		public bool CanStartQuickTest => BatterySlot?.AllowedCommands?.CanStartQuickTest ?? false;
		public bool CanStartBlockingAction => BatterySlot?.AllowedCommands?.CanStartBlockingAction ?? false;
		public bool CanStartRecovery => BatterySlot?.AllowedCommands?.CanStartRecovery ?? false;
		public bool CanStop => BatterySlot?.AllowedCommands?.CanStop ?? false;
		/// <summary>
		/// The item shows the commands of its slot, so it reads and writes the slot's.
		/// </summary>
		public JalmetecFsmCommands AllowedCommands
		{
			// Returns None when there is no slot or command set. The setter is then ignored
			// without error.
			get => BatterySlot?.AllowedCommands?.AllowedCommands ?? JalmetecFsmCommands.None;
			set { if (BatterySlot?.AllowedCommands != null) BatterySlot.AllowedCommands.AllowedCommands = value; }
		}
		public bool SupportsBMS => BatterySlot?.CanAccessBMS ?? false;

		/// <summary>
		/// This property gives you direct access to the UniqueIdentifier, meant as an
		/// entry point in file logs, which is the same thing as the Serial number normally.
		/// </summary>
		public String UniqueIdentifier => this.BatterySlot.UniqueIdentifier;

		/// <summary>
		/// This property gives access to whether the slot had a warning during this analysis.
		/// </summary>
		/// <remarks>
		/// It is better to use this property instead of the data control warning, since this
		/// will take the last datapoint, which might not be the intention.
		/// Additionally, this property never clears during restores.
		/// </remarks>
		public bool HasWarning => this._hasWarning || this.BatterySlot.HasWarning;

		/// <summary>
		/// The setter reapplies the state text for the slot's current GUI state. This lets
		/// SetStateTextAndColor add or remove the row at once.
		/// </summary>
		public bool VisibleWhenDisconnected
		{
			get => _visibleWhenDisconnected;
			set
			{
				_visibleWhenDisconnected = value;
				UpdateStateText(BatterySlot.CurrentGUIState);
			}
		}

		#region Gui Handling

		/// <summary>
		/// Returns false for None and when the item is not yet in a ListView; Maximum and any
		/// unlisted state throw NotSupportedException.
		/// </summary>
		private bool UpdateStateText(GuiBatteryState state)
		{
			// The return value is whatever SetStateTextAndColor returns, so it is false while the
			// item is outside any ListView.
			switch( state )
			{

			case GuiBatteryState.None:
				return false;
			case GuiBatteryState.GroupIncomplete:
				return SetStateTextAndColor(state, Color.Red);
			case GuiBatteryState.Init:
				return SetStateTextAndColor(state, Color.Orange);
			case GuiBatteryState.NoBattery:
			case GuiBatteryState.ReadyForAnalysis:
				return SetStateTextAndColor(state, Color.DarkGray);
				 
			case GuiBatteryState.WaitingForPrecharge:
			case GuiBatteryState.PreCharging:
				return SetStateTextAndColor(state, Color.Goldenrod);
			case GuiBatteryState.WaitingForDischarge:
			case GuiBatteryState.Discharging:
				return SetStateTextAndColor(state, Color.Orange);
			case GuiBatteryState.DelayBeforePrecharge:
			case GuiBatteryState.DelayBeforeRecharge:
				return SetStateTextAndColor(state, Color.LightBlue);
			case GuiBatteryState.WaitingForRecharge:
			case GuiBatteryState.ReCharging:
				return SetStateTextAndColor(state, Color.Green);
			case GuiBatteryState.GenerateReport:
				return SetStateTextAndColor(state, Color.LightBlue);

			case GuiBatteryState.StoppingDevice:
				return SetStateTextAndColor(state, Color.DarkBlue);

			case GuiBatteryState.Starting:
				return SetStateTextAndColor(state, Color.DarkBlue);


			case GuiBatteryState.WaitForRepair:
				return SetStateTextAndColor(state, Color.DarkBlue);

			case GuiBatteryState.AnalysisComplete:
				// The completion colour depends on the slot's result: green on success, red
				// otherwise.
				return SetStateTextAndColor(state, this.BatterySlot.AnalysisSuccessfull ? Color.Green : Color.Red);

			case GuiBatteryState.WaitingForPriming:
			case GuiBatteryState.BatteryPriming:
				return SetStateTextAndColor(state, Color.Orange);
			case GuiBatteryState.BlockingAction:
				return SetStateTextAndColor(state, Color.DarkBlue);
			case GuiBatteryState.Error:
				return SetStateTextAndColor(state, Color.Red);
			case GuiBatteryState.Disconnected:
				return SetStateTextAndColor(state, Color.Firebrick);

			case GuiBatteryState.ReadingBMSEventLog:
			case GuiBatteryState.ReadingBMS:
				return SetStateTextAndColor(state, Color.Goldenrod);

			default:
				// Any state without a case here, including one added to the enum later, throws.
				throw new NotSupportedException( Core.Utils.Format("The state '{0}' is not implemented in the MeasurementSlotListItem.UpdateStateText function.", state) );

			}
		}

		/// <summary>
		/// Decides the final icon. A pending operator question wins over a pending progress
		/// monitor, and both win over the given or current index. For example, with ImageIndex at
		/// GreenPlay and _operatorQuestionPending true, the index becomes BlackQuestionMark and the
		/// method returns true. With no pending flag and index -1, nothing changes and it returns
		/// false.
		/// </summary>
		private bool UpdateIcon(int index=-1)
		{
			var newIndex = index < 0 ? this.ImageIndex : index;;
			if (_operatorQuestionPending)
			{
				newIndex = (int) BatterySlotListImages.BlackQuestionMark;
			}
			else if (_progressMonitorPending)
			{
				newIndex = (int) BatterySlotListImages.Hourglass;
			}

			var changed = newIndex != this.ImageIndex;
			this.StateImageIndex = this.ImageIndex = newIndex;
			return changed;
		}

		internal int GetStateImageIndex(GuiBatteryState state)
		{
			return GetStateImageIndex(state, this.HasWarning, this.BatterySlot);
		}

		/// <summary>
		/// Static so callers with no item can map a state to an icon. The slot's own question and
		/// notification flags come first. hasWarning only matters for the running states.
		/// </summary>
		internal static int GetStateImageIndex(GuiBatteryState state, bool hasWarning, IBatterySlot batterySlot)
		{
			// pending operator requests overrides anything else.
			if (batterySlot?.HasOperatorQuestion == true)
			{
				return (int) BatterySlotListImages.BlackQuestionMark;
			}

			if (batterySlot?.HasOperatorNotification == true)
			{
				return (int) BatterySlotListImages.Hourglass;
			}

			switch( state )
			{
				case GuiBatteryState.NoBattery:
				case GuiBatteryState.ReadyForAnalysis:
					return (int) BatterySlotListImages.GrayStop;

				case GuiBatteryState.WaitingForRecharge:
				case GuiBatteryState.ReCharging:
					return (int) BatterySlotListImages.GreenCharge;

				case GuiBatteryState.WaitingForPrecharge:
				case GuiBatteryState.PreCharging:
				case GuiBatteryState.WaitingForDischarge:
				case GuiBatteryState.Discharging:
				case GuiBatteryState.DelayBeforePrecharge:
				case GuiBatteryState.DelayBeforeRecharge:
				case GuiBatteryState.GenerateReport:
				case GuiBatteryState.StoppingDevice:
				case GuiBatteryState.Starting:
				case GuiBatteryState.WaitForRepair:
				case GuiBatteryState.WaitingForPriming:
				case GuiBatteryState.BatteryPriming:
				case GuiBatteryState.ReadingBMSEventLog:
				case GuiBatteryState.ReadingBMS:
					// A running slot with a warning gets the warning variant of the play icon. For
					// example, Discharging with hasWarning true gives GreenPlayWithWarning.
					return hasWarning ? (int) BatterySlotListImages.GreenPlayWithWarning: (int) BatterySlotListImages.GreenPlay;

				case GuiBatteryState.AnalysisComplete:
					return (int) BatterySlotListImages.GreenPlayWithSuccess;

				case GuiBatteryState.None:
				case GuiBatteryState.GroupIncomplete:
				case GuiBatteryState.Init:
				case GuiBatteryState.Error:
				case GuiBatteryState.Disconnected:
					return (int) BatterySlotListImages.GrayPause;
				
				case GuiBatteryState.BlockingAction:
					return (int) BatterySlotListImages.Hourglass;


				// Maximum is not a state and throws like any unknown state.
				default:
					throw new NotSupportedException( Core.Utils.Format("The state '{0}' is not implemented in the MeasurementSlotListItem.UpdateStateText function.", state) );

			}
		}

		/// <summary>
		/// Returns false at once when the item has no ListView. Otherwise it runs synchronously on
		/// the GUI thread and returns true. The colour and text change sits inside
		/// BeginUpdate/EndUpdate so the list redraws only once.
		/// </summary>
		private bool SetStateTextAndColor(GuiBatteryState state, Color color)
		{
			ListView listView = this.ListView;
			if( listView == null )
				return false;

			return listView.RunOnGui( () => {
				TryBeginUpdate();
				this.ForeColor = color;
					this.StateString = this.GetStateString(state);
				TryEndUpdate();

				// If the were not inserted in the listView (because of the
				// VisibleWhenDisconnected flag), then add it, since we are no
				// longer in the disconnected state.
				if (this.ListView == null)
					return true;

				// When hidden-while-disconnected is set and the state becomes Disconnected, the
				// row is taken out of its list's Items.
				if (this._visibleWhenDisconnected == false && state == GuiBatteryState.Disconnected && this.ListView.Items.Contains(this))
				{
					this.ListView.Items.Remove(this);
				} 
				else if ((this._visibleWhenDisconnected == false && state != GuiBatteryState.Disconnected && this.ListView.Items.Contains(this) == false)
					|| (this._visibleWhenDisconnected 					 && this.ListView.Items.Contains(this) == false))
				{
					// Adds the row when it has a ListView but is not among its Items. This applies
					// either because visibility is on, or because the state is no longer
					// Disconnected.
					this.ListView.Items.Add(this);
				}

				return true;
			});
		}

		private void TryBeginUpdate()
		{
			this.ListView?.BeginUpdate();
		}

		/// <summary>
		/// While the slot is busy, the text is followed by a phase count from
		/// Core.Utils.PrintPhaseOfTotal, using CycleCount and RequiredCycles.
		/// </summary>
		public String GetStateString(GuiBatteryState state)
		{
			if (this.BatterySlot.IsBusy)
			{
				return StateTextTranslator.ToName(state) + " " + Core.Utils.PrintPhaseOfTotal(this.BatterySlot.CycleCount, this.BatterySlot.RequiredCycles);
			}

			return StateTextTranslator.ToName(state);
		}
		private void TryEndUpdate()
		{
			this.ListView?.EndUpdate();
		}


	#endregion

	#region Update from interface BatterySlotState

		/// <summary>
		/// Clears the local warning and resets the highest message level to Debug, so later
		/// warnings raise the icon again. If the slot reports it could not clear its last warning,
		/// the state is redrawn.
		/// </summary>
		internal void ResetWarning()
		{
			this._hasWarning = false;
			this.HighestMessageType = MessageType.Debug;
			this._tabPage?.ResetColor();

			// If BatterySlot is null, the comparison is false and nothing is redrawn. The redraw
			// only happens on an explicit false from ClearLastWarning.
			if (this.BatterySlot?.ClearLastWarning() == false)
			{
				this.displayCurrentState(this.CurrentState, true);
			}
		}

		internal void FullReset()
		{
			// The slot performs the reset and calls SetBatterySlot with the slot to use, returning
			// the old one. Restore then redraws, and the tab control is cold-hooked to the
			// returned slot.
			var oldBattery = this.BatterySlot.FullReset(this.SetBatterySlot);
			this.Restore();

			// clear all old data controls.
			_tabControl?.HookBatterySlot(oldBattery, RestoreType.Cold);
		}

		#endregion

	#region IAnalysisDisplay methods (Callbacks)

		void IAnalysisDisplay.NameChanged()
		{
			// Updates the name column, then re-sorts by name so the row moves to its new place.
			this.ListView?.RunOnGuiAsync( () => {
				this.AnalysisName = this.BatterySlot.Name;
				SortListView();
				// update button text in case the slot was a dummy in the
				// MSLI initialisation, or the saved name changes.
				this._tabPage?.SlotNameChanged();

			});
		}

		void IAnalysisDisplay.ButtonPushed(ChannelButtons button, bool pressed)
		{
			this.ListView?.RunOnGuiAsync( () => {
				// Only a press of the start button selects the row. Releases and other buttons are
				// ignored.
				if( button == ChannelButtons.StartButton && pressed )
					this.Selected = true;
			});
		}

		void IAnalysisDisplay.WarningChanged()
		{
			this.ListView?.RunOnGuiAsync( () => {
				// Lets the main form refresh its actions, resets the tab colour, then forces a
				// redraw so the icon's warning variant follows the new warning state.
				this.MainForm?.UpdateInterfaceActions();
				this._tabPage?.ResetColor();
				this.displayCurrentState(this.BatterySlot.CurrentGUIState, true);
			});
		}

		void IAnalysisDisplay.RequestAnalysisStart()
		{
			this.ListView?.RunOnGuiAsync(
				() => {
					this.Selected = true;
					// The row is selected before the event fires, so handlers see it as the
					// selected item.
					this.RequestAnalysisStart?.Invoke(this);
				});
		}

		void IAnalysisDisplay.GuiChangedCommandPossibilities(JalmetecCommands allowedCommands)
		{
			this.ListView?.RunOnGuiAsync(
				() => this.PossibleCommandsChanged?.Invoke(this.BatterySlot, new FsmCommandUpdatedEventArgs(allowedCommands)));
		}

		void IAnalysisDisplay.GuiStateChanged(GuiBatteryState state, bool temporary, bool forceUpdate /* = false */)
		{
			// The temporary flag is not used. Only forceUpdate decides whether an unchanged state
			// is redrawn.
			this.ListView?.RunOnGuiAsync(() => this.displayCurrentState(state, forceUpdate));
		}

		void IAnalysisDisplay.IdleDataAdded(IIdleData data)
		{
			// The data is taken before the asynchronous hop and released after the tab control has
			// used it. This keeps it valid while queued. The same pattern is used by every data
			// callback below.
			data.Take();
			this.ListView?.RunOnGuiAsync(() =>
			{
				this._tabControl?.IdleDataAdded(data);
				data.Release();
			});
		}

		void IAnalysisDisplay.UpdatePrimeChargeData(IChargerData data)
		{
			data.Take();
			this.ListView?.RunOnGuiAsync(() =>
			{
				this._tabControl?.UpdatePrimeChargeData(data);
				data.Release();
			});
		}

		void IAnalysisDisplay.AnalysisStarted(IAnalysisParameters startParameters)
		{
			this.ListView?.RunOnGuiAsync(() => {
				// This resets the result pane
				this._tabControl?.AnalysisStarted(startParameters);
			});
		}

		void IAnalysisDisplay.DurationUpdated(TimeSpan duration)
		{
			// The duration goes straight to the tab control. The row itself does not show it.
			this.ListView?.RunOnGuiAsync(() => this._tabControl?.DurationUpdated(duration));
		}

		void IAnalysisDisplay.MeasurementDataAdded(IMeasurementData data)
		{
			data.Take();
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.MeasurementDataAdded(data);
				data.Release();
			});
		}

		void IAnalysisDisplay.PreChargeStarted()
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.PreChargeStarted();
			});
		}

		void IAnalysisDisplay.PreChargeDataAdded(IChargerData data, bool stored)
		{
			data.Take();
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.PreChargeDataAdded(data, stored);
				data.Release();
			});
		}

		void IAnalysisDisplay.PreChargeFinished()
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.PreChargeFinished();
			});
		}

		void IAnalysisDisplay.DischargeStarted()
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.DischargeStarted();
			});
		}

		void IAnalysisDisplay.DischargeDataAdded(IDischargerData data, bool stored)
		{
			data.Take();
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.DischargeDataAdded(data, stored);
				data.Release();
			});
		}

		void IAnalysisDisplay.DischargeFinished()
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.DischargeFinished();
			});
		}

		void IAnalysisDisplay.DelayForChargeData(IChargerData data)
		{
			data.Take();
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.DelayForChargeData(data);
				data.Release();
			});
		}

		void IAnalysisDisplay.ReChargeStarted()
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.ReChargeStarted();
			});
		}

		void IAnalysisDisplay.ReChargeDataAdded(IChargerData data, bool stored)
		{
			data.Take();
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.ReChargeDataAdded(data, stored);
				data.Release();
			});
		}

		void IAnalysisDisplay.ReChargeFinished()
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.ReChargeFinished();
			});
		}

		void IAnalysisDisplay.MessageLogUpdated(LogMessage message)
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.MessageLogUpdated(message);

				// Only messages at Warning or above that also exceed the highest type seen so far
				// count. For example, Warning then Warning redraws once, while Warning then a
				// higher type redraws again. Each counted message sets the warning latch and
				// forces a redraw.
				if (message.Type > HighestMessageType && message.Type >= MessageType.Warning)
				{
					this._hasWarning = true;
					this.HighestMessageType = message.Type;

					this.displayCurrentState(this.CurrentState, true);
				}
			});
		}

		void IAnalysisDisplay.AnalysisFinished()
		{
			// Unlike most callbacks this one is synchronous, so the caller continues only after
			// the tab control has handled the end of the analysis.
			this.ListView?.RunOnGui(() => {
				this._tabControl?.AnalysisFinished();
			});
		}

		void IAnalysisDisplay.AnalysisAborted()
		{
			// Also synchronous, for the same reason as AnalysisFinished.
			this.ListView?.RunOnGui(() => {
				this._tabControl?.AnalysisAborted();
			});
		}

		void IAnalysisDisplay.ResultsCleared(BelnoRo.Logic.ResetEventArgs reset)
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.ResultsCleared(reset);
			});
		}

		void IAnalysisDisplay.DynamicDataProviderAdded(IDynamicDataProvider provider)
		{
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.DynamicDataProviderAdded(provider);
			});
		}
		void IAnalysisDisplay.DynamicDataAdded(IDynamicDataProvider provider, IDynamicData[] values)
		{
			// Each element of the array is taken before queueing, and the same elements are
			// released after the tab control has used them.
			values.ToList().ForEach(d => d.Take());
			this.ListView?.RunOnGuiAsync(() => {
				this._tabControl?.DynamicDataAdded(provider, values);
				values.ToList().ForEach(d => d.Release());
			});
		}

		IProgressMonitor IAnalysisDisplay.CreateProgressMonitor(string title)
		{
			// Returns null when the item is in no ListView or has no tab control. In the second
			// case it also marks a progress monitor as pending and changes the icon.
			return this.ListView?.RunOnGui(() =>
			{
				var progressMonitor = this._tabControl?.CreateProgressMonitor(title);
				if (progressMonitor == null)
				{
					this._progressMonitorPending = true;
					this.UpdateIcon();
				}
				return progressMonitor;
			});
		}

		IOperatorQuestion IAnalysisDisplay.AskOperatorQuestion(
			string title, string message, MessageBoxButtons buttons, System.Action<object, DialogResult> callback /*=null*/)
		{
			// Returns null when the question can't be shown. Without a tab control, the row
			// instead shows the question-mark icon until SetTabPage resets it.
			return this.ListView?.RunOnGui(() =>
			{
				var question = this._tabControl?.AskOperatorQuestion(title, message, buttons, callback);
				if (question == null)
				{
					this._operatorQuestionPending = true;
					this.UpdateIcon();
				}

				return question;
			});
		}

		void IAnalysisDisplay.DeviceDisconnected()
		{
			this.ListView?.RunOnGuiAsync(() =>
            {
				// The row is forced into the Disconnected display, which may remove it from the
				// list, before the tab control is told.
				this.displayCurrentState(GuiBatteryState.Disconnected, true);
                this._tabControl?.DeviceDisconnected();
            });
		}
	#endregion
	}
}
