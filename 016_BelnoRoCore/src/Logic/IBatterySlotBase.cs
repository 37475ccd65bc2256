using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.StateMachine;
using System;
using System.Windows.Forms;

namespace BelnoRo.Core.Logic
{
	/// <summary>
	/// One analyzer slot. It is also a variable store and a logger, and it owns resources released
	/// by Dispose.
	/// </summary>
	public interface IBatterySlotBase : IVariableStore, ILogger, IDisposable
	{
		#region functions
        /// <summary>
        /// Gets the current voltage.
        /// </summary>
        /// <returns>The current voltage in Volts.</returns>
        /// <remarks>
        /// <para>1 Can be called under the lock (Helper.LockWaitTimeout).</para>
        /// <para>2 Can not be called while holding a lock.</para>
        /// </remarks>
        double GetCurrentVoltage();

        /// <summary>
        /// Creates a progress display with the given title for long operations on this slot.
        /// </summary>
        IProgressMonitor CreateProgressMonitor(string title);

        /// <summary>
        /// Shows a question to the operator. The buttons follow the Windows Forms MessageBoxButtons
        /// choices.
        /// </summary>
        IOperatorQuestion AskOperatorQuestion(string title, string message, MessageBoxButtons buttons);
        #endregion
        #region properties

        /// <summary>
        /// Battery cable that may be locked/unlocked.
        /// </summary>
        ICableUnlocker CableUnlocker { get; }

        /// <summary>
        /// Channel used for connecting devices for measurement and charging.
        /// </summary>
        IChannel DeviceChannel { get; }

        /// <summary>
        /// Channel used for connecting and controlling the battery management chip.
        /// </summary>
        IBMSChannel BMSChannel { get; }

		/// <summary>
		/// Identifier of the analyzer slot.
		/// </summary>
		Channel ID { get; }

		/// <summary>
		/// Name of the analyzer slot.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Fully describe name of the analyzer slot.
		/// </summary>
		string FullName { get; }

		/// <summary>
		/// The analysis parameters clipped and with serial numbers.
		/// </summary>
		IAnalysisParameters Parameters { get; }

		/// <summary>
		/// Limits of the connected tester hardware, used to clip the analysis parameters.
		/// </summary>
		DeviceRatings DeviceRatings { get; }

		string UniqueIdentifier { get; }

		string ChannelString { get; }

        string ResultFile { get; }

		/// <summary>
		/// Container for resulting measruments.
		/// </summary>
        IResultData Results { get; }

		/// <summary>
		/// Flag set after analysis that indicates a successfull analysis as meaning the logic has reached the finalizing steps.
		/// </summary>
		bool AnalysisSuccessfull { get; }

		/// <summary>
		/// Flag that indicates a simulated measurement.
		/// </summary>
		bool IsDemoSlot { get; }

		/// <summary>
		/// Flag that indicates that an analysis was stopped intentinally.
		/// </summary>
		bool IsStopSlotReset { get; }

		/// <summary>
		/// Number of analyses that are completed.
		/// </summary>
		int CycleCount { get; }

		/// <summary>
		/// Number of analyses that must be completed.
		/// </summary>
		int RequiredCycles { get; }

		/// <summary>
		/// Flag that checks connection
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// True while the slot runs an operation and cannot accept a new one.
		/// </summary>
		bool IsBusy { get; }

		bool HasWarning { get; }

		bool CanCharge { get; }

		bool CanDischarge { get; }

		bool CanAccessBMS { get; }
		#region Logic functions

		/// <summary>
		/// Flag set when state has passed SAVE_RESULTS
		/// </summary>
		bool LastestStateSaved { get; }

		/// <summary>
		/// Write-only. It blocks or releases discharger use for this slot.
		/// </summary>
		bool DischargerLocked { set; }

		/// <summary>
		/// Simplified state shown in the user interface.
		/// </summary>
		GuiBatteryState CurrentGUIState { get; }
		#endregion
		#endregion
	}
}
