namespace BelnoRo.UI.Plugins
{
	/// <summary>
	/// An enumeration representing the possible width of a column.
	/// </summary>
	internal enum ColumnWidth
	{
		/// <summary>
		/// Size of the longest header of that column.
		/// </summary>
		LongestHeader = -2,

		/// <summary>
		/// Size of the longest item in that column.
		/// </summary>
		LongestText = -1,
	}
}
