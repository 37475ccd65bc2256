/*
 * Lists the display states of a battery slot, from None through priming, charging, discharging,
 * reporting, error and BMS reading states.
 */
namespace BelnoRo.Logic.StateMachine
{
	public enum GuiBatteryState
	{
		None,

		GroupIncomplete,

		Init,

		NoBattery,

		WaitingForPriming,

		BatteryPriming,

		Starting,

		ReadyForAnalysis,

		WaitingForPrecharge,

		PreCharging,

		WaitingForDischarge,

		Discharging,

		DelayBeforePrecharge,

		DelayBeforeRecharge,

		WaitingForRecharge,

		ReCharging,

		StoppingDevice,

		GenerateReport,

		AnalysisComplete,

		WaitForRepair,

		BlockingAction,

		Error,

		Disconnected,

		ReadingBMS,

		ReadingBMSEventLog,

		/// <summary>
		/// Maximum comes last, so its value, 25, is the count of states before it.
		/// </summary>
		Maximum
	}
}
