namespace BelnoRo.Core.Measurements
{
	/// <summary>
	/// HandleIdleEvent(IdleEvents evt, EventArgs args) types.<para/>
	/// Used to determine execucing methode in frmTestRun.
	/// </summary>
	public enum IdleEvents
	{
		/// <summary>
		/// IdleData is the only event in use here.
		/// </summary>
		IdleData,

		/// <summary>
		/// Unused
		/// </summary>
		ChargerAvailable,

		/// <summary>
		/// Unused
		/// </summary>
		DischargerAvailable,

		/// <summary>
		/// Unused
		/// </summary>
		Disconnected
	}
}
