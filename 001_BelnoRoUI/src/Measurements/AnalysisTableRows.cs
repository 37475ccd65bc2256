namespace BelnoRo.UI.Measurements
{
	/// <summary>
	/// This enumeration represents the rows of the ResulDataTable that belongs tho ChargeDatasSelectionForm.
	/// </summary>
	internal enum AnalysisTableRows
	{
		/// <summary>
		/// Shows the date and time of the start of measurement.
		/// </summary>
		StartDate,

		/// <summary>
		/// Shows the whole gross time of the measurement.
		/// </summary>
		TotalDuration,

		/// <summary>
		/// Shows the battery profile-name of the measurement.
		/// </summary>
		UsedConfiguration,


		/// <summary>
		/// Shows the number of times the battery was charged.
		/// </summary>
		AnalysisCount,

		/// <summary>
		/// Shows the version of the software.
		/// </summary>
		SoftwareVersion,

		/// <summary>
		/// Shows the version of the Tester's Firmware.
		/// </summary>
		TesterFirmwareVersion,
		
		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		Count
	}
}
