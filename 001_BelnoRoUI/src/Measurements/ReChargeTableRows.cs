namespace BelnoRo.UI.Measurements
{
	/// <summary>
	/// This enumeration represents the rows of the ResulDataTable that belongs tho ChargeDatasSelectionForm.
	/// </summary>
	internal enum ReChargeTableRows
	{
		/// <summary>
		/// Shows the whole gross time of the measurement.
		/// </summary>
		Duration,

		/// <summary>
		/// Shows the energy taken off the battery.
		/// </summary>
		MeasuredEnergy,

		/// <summary>
		/// Shows the capacity of tha battery was measured.
		/// </summary>
		MeasuredCapacity,

		/// <summary>
		/// Shows the current at the end of charging.
		/// </summary>
		EndCurrent,
		
		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		Count
	}
}
