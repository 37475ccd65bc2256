namespace BelnoRo.Devices.BA1000.Controller
{
	/// <summary>
	/// States of a channel's state machine, and the Target requests that only stand as requested
	/// states. The order is read by range checks: Initializing is the default, the traced
	/// transitional states run from Idling to Discharging, and every state from
	/// StartingDischargeEnableRelay to DischargeError counts as discharging.
	/// </summary>
	internal enum InternalSlotState
	{
		Initializing = 0,
		Idle,
		Charging,
		Idling,
		StartingCharge,
		StartingDischargeEnableRelay,
		StartingDischargeWaitForDischarger,
		StartingDischargeSetConfiguration,
		Discharging,
		StoppingDischarge,
		AbortingStartDischargeEnableRelay,
		AbortingDischarge,
		DischargeError,
		TargetStartingDischarge,
		TargetStopDischarging,
		TargetAbortingStartDischarge
	}
}
