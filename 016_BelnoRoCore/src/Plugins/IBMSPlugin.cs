using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.UISupport;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Handles Tracking, Event log, Sleeping etc...
	/// </summary>
	public interface IBMSPlugin : IPlugin, IBatteryIdentificationProvider, IDictifyableOutput, IBMSClient
	{
		/// <summary>
		/// Get all available chip configurations for this PlugIn
		/// </summary>
		string[] SupportedChips { get; }
		/// <summary>
		/// Binds the plugin to a slot and channel. It returns false on failure.
		/// </summary>
		bool Reset(IBMSChannel channel, IBatterySlotBase batterySlot);

		/// <summary>
		/// Selects one of SupportedChips.
		/// </summary>
		void UsingChipMode(string chip);

		bool ReadBMS_BatIdRegs(BMSPlugin.SaveBMSIdentificationData callback);

		bool ReadBMS_TrackingRegs(BMSPlugin.SaveBMSTrackingData callback);

		event BMSPlugin.SaveBMSTrackingData BMSTrackingData;

		/// <summary>
		/// Reads run asynchronously and report through the callback. False means the read did not
		/// start.
		/// </summary>
		bool ReadBMS(BMSPlugin.SaveBMSData callback);

		#region LogicFunctions
		/// <summary>
		/// report of state machine change
		/// </summary>
		bool LogicStateChanged(LogicState state);

		/// <summary>
		/// periodic report of state machine
		/// </summary>
		bool LogicStateTick(LogicState state, int stateTime, int msDelta);
		#endregion
		#region properties

		/// <summary>
		/// Get the Settings User Interface for the PlugIn
		/// </summary>
		ISettingsUI SettingsUI { get; }

		/// <summary>
		/// Interval between tracking readouts.
		/// </summary>
		int TrackingReadoutInterval { get; }

		BMSModeRegister CommunicationMode { get; }

		bool RequiresCableAdapter { get; }

		bool RequiresTracking { get; }

		/// <summary>
		/// Set when the BMS can only be read while charge is applied.
		/// </summary>
		bool RequiresChargeOnBmsRead { get; }

		bool BlockAutoCloseOnFinish { get; }

		bool SupportsUpdate { get; }
		#endregion
	}
}
