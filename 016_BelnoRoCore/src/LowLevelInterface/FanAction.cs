namespace BelnoRo.Core.LowLevelInterface
{
	/// <summary>
	/// Enum to control the fan.
	/// </summary>
	public enum FanAction
	{
		/// <summary>
		/// Fan follows active cooling module
		/// </summary>
		NormalOperation = 0,

		/// <summary>
		/// The cooling module's are forced on
		/// </summary>
		ForceOn = 1,

		/// <summary>
		/// The cooling module's are forced off.
		/// </summary>
		ForceOff = 2,

		/// <summary>
		/// Turn on 10% speed
		/// </summary>
		Load10P = 10,

		/// <summary>
		/// Turn on 20% speed
		/// </summary>
		Load20P = 20,

		/// <summary>
		/// Turn on 30% speed
		/// </summary>
		Load30P = 30,

		/// <summary>
		/// Turn on 40% speed
		/// </summary>
		Load40P = 40,

		/// <summary>
		/// Turn on 50% speed
		/// </summary>
		Load50P = 50,

		/// <summary>
		/// Turn on 60% speed
		/// </summary>
		Load60P = 60,

		/// <summary>
		/// Turn on 70% speed
		/// </summary>
		Load70P = 70,

		/// <summary>
		/// Turn on 80% speed
		/// </summary>
		Load80P = 80,

		/// <summary>
		/// Turn on 90% speed
		/// </summary>
		Load90P = 90,

		/// <summary>
		/// Turn on 100% speed
		/// </summary>
		Load100P = 100,
	}
}
