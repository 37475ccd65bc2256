namespace BelnoRo.UI.Measurements
{
	/// <summary>
	/// Represents the search operations the BatterSelectionBase has.
	/// </summary>
	internal enum SearchOperation
	{
		/// <summary>
		/// The search operation is searching by barcode
		/// </summary>
		BarCode,

		/// <summary>
		/// The search operation is searching by battery parameters.
		/// </summary>
		Parameters,
	}
}
