namespace BelnoRo.Core.LowLevelInterface
{
	/// <summary>
	/// Description of hardware versions.
	/// </summary>
	public enum TesterVersion
	{
		/// <summary>
		/// Tester Version Unknown
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Tester Version 500 .. rev. A
		/// </summary>
		Tester500RevA = 1,
		/// <summary>
		/// Tester Version 1000 .. rev. A (First version of 1000)
		/// </summary>
		Tester750RevA = 2,
		/// <summary>
		/// Tester Version 1000+ .. rev C1
		/// </summary>
		Tester750RevC1 = 3,
		/// <summary>
		/// Tester Version 1000+ .. rev c2
		/// </summary>
		Tester750RevC2 = 4,
	}
}
