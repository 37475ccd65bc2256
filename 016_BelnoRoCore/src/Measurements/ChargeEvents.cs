namespace BelnoRo.Core.Measurements
{
	/// <summary>
	/// HandleChargeEvent(ChargeEvents evt, EventArgs args) types.<para/>
	/// Used to determine execucing methode in frmTestRun.
	/// </summary>
	public enum ChargeEvents
	{
		/// <summary>
		/// Kinds of charge event passed to the handler with their event args.
		/// </summary>
		StartSuccess,

		StartFailed,

		ChargeData,

		ChargeException,

		Stopped,

		Disconnected
	}
}
