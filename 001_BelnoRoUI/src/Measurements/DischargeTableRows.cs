namespace BelnoRo.UI.Measurements
{
	/// <summary>
	/// This enumeration represents the rows of the ResulDataTable that belongs tho ChargeDatasSelectionForm.
	/// </summary>
	internal enum DischargeTableRows
	{
		/// <summary>
		/// Shows the voltage of the battery measured on an open connection.
		/// </summary>
		VoltageOpen,

		/// <summary>
		/// Shows the voltage of the battery measured during profile load.
		/// </summary>
		VoltageLoaded,

		/// <summary>
		/// Shows the average voltage while the battery was loaded.
		/// </summary>
		AverageVoltage,

		/// <summary>
		/// Shows the average current went through the battery.
		/// </summary>
		AverageCurrent,

		/// <summary>
		/// Shows the capacity of tha battery was measured.
		/// </summary>
		Capacity,

		/// <summary>
		/// Shows the energy taken off the battery.
		/// </summary>
		Energy,

		/// <summary>
		/// Shows the turn off voltage of the battery.
		/// </summary>
		TurnOffVoltage,

		/// <summary>
		/// Shows time when the battery was under load.
		/// </summary>
		Duration,

		/// <summary>
		/// Show the expected voltage of the battery.
		/// </summary>
		VoltageExpectedPersentage,

		/// <summary>
		/// Shows the expected charge under load of the battery.
		/// </summary>
		ChargeExpectedPersentage,

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		Count
	}
}
