namespace BelnoRo.Core.Measurements
{
	/// <summary>
	/// HandleDischargeEvent(DischargeEvents evt, EventArgs args) types.<para/>
	/// Used to determine execucing methode in frmTestRun.
	/// </summary>
	public enum DischargeEvents
	{
		/// <summary>
		/// Kinds of discharge event, covering preparation, data, limits and stop or loss of
		/// connection.
		/// </summary>
		PrepareReady,

		PrepareFailed,

		CurrentApplied,

		HardwareClippingEnabled,

		HardwareClippingDisabled,

		DischargeData,

		DischargeException,

		/// <summary>
		/// Applied current is zero for more than ten (10) seconds.
		/// </summary>
		DischargeCurrentCouldNotBeReached,

		InverterLowVoltageError,

		OverTemperature,

		Stopped,

		Disconnected,

		/// <summary>
		/// The inverter reported an error that ends the discharge.
		/// </summary>
		InverterError,
	}
}
