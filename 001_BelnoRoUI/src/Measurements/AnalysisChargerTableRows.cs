namespace BelnoRo.UI.Measurements
{
	/// <summary>
	/// This enumeration represents the rows of the ResulDataTable that belongs tho ChargeDatasSelectionForm.
	/// </summary>
	internal enum AnalysisChargerTableRows
	{
		/// <summary>
		/// Shows the highest current measured during charging.
		/// </summary>
		MaximumChargeCurrent,

		/// <summary>
		/// Shows the highest voltage measured during charging.
		/// </summary>
		MaximumChargeVoltage,

		/// <summary>
		/// Shows the average current measured during charging.
		/// </summary>
		AverageCurrent,
		
		/// <summary>
		/// Shows the average voltage measured during charging.
		/// </summary>
		AverageVoltage,

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		Count
	}
}
