namespace BelnoRo.Core.Logic
{
	/// <summary>
	/// Only the first two values are fixed. The others follow in order from 2, so inserting a
	/// member renumbers every later one.
	/// </summary>
	public enum LogicState
	{
		NoAnalyzer = 0,
		NoBattery = 1,
		Ready,
		Busy,
		StartingAnalysis,
		AnalysisStarted,
		ReadBMS,
		ReadEventLog,
		Waiting,
		PrepareForCharging,
		StartedCharging,
		Charging,
		StoppingCharging,
		StoppedCharging,
		PrepareForDischarge,
		StartedDischarge,
		Discharging,
		StoppingDischarge, //StopToken in discharge when something is wrong
		StoppedDischarge,
		StoppingAnalysis,  //The routine was stopped by the user
		StoppedAnalysis,
		AnalysisClosed,
	}
}
