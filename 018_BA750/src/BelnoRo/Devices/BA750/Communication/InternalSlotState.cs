namespace BelnoRo.Devices.BA750.Communication
{
	/// <summary>
	/// States of a channel's state machine. The order is read by range checks: Discharging up to
	/// AbortingDischarge counts as discharging. The Target states are requests only; the channel
	/// never rests in them, and Initializing as a request means none is pending.
	/// </summary>
	internal enum InternalSlotState
	{
		Initializing,
		Idle,
		StartingCharge,
		Charging,
		StartingDischargeDisableFan,
		StartingDischargeBooster,
		StartingDischargeWaitForDischarger,
		StartingDischargeSetConfiguration,
		Discharging,
		StoppingDischarge,
		DischargeError,
		AbortingStartDischargeBooster,
		AbortingStartDischargeFan,
		AbortingDischarge,
		TargetStartingDischarge,
		TargetStopDischarging,
		TargetAbortingStartDischarge,
	}
}
