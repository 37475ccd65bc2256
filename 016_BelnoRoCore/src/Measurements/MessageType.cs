namespace BelnoRo.Core.Measurements
{
	/// <summary>
	/// Values are spaced so levels can be inserted. Levels from Warning up appear on the report.
	/// </summary>
	public enum MessageType
	{
		/// <summary>
		/// For debug logging only, not visible on GUI.
		/// </summary>
		Debug = 0,

		/// <summary>
		/// Basic information that is not intresting for the regular user
		/// </summary>
		Info = 10,

		/// <summary>
		/// Printable information
		/// </summary>
		PrintableInfo = 15,

		/// <summary>
		/// This message will appear on the report as warning.
		/// </summary>
		Warning = 20,

		/// <summary>
		/// This message will appear on the report as error.
		/// </summary>
		Error = 30
	}
}
