namespace BelnoRo.Core.Measurements
{
	/// <summary>
	/// HandleBMSEvent(BMSEvents evt, EventArgs args) types.<para/>
	/// Used to determine execucing methode in frmTestRun.
	/// </summary>
	public enum BMSEvents
	{
		/// <summary>
		/// Only BMS data is reported through this event.
		/// </summary>
		BMSData,
	}
}
