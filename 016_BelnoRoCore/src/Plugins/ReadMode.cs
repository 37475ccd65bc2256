using System;

namespace BelnoRo.Core.Plugins
{
	[Flags]
	public enum ReadMode
	{
		None = 0,

		/// <summary>
		/// All is bit 7, value 128. The request bits 1, 2 and 4 combine with it, for example
		/// Tracking is 129.
		/// </summary>
		All = 0b010000000,

		Tracking = ReqTRACKING | All,

		BatteryIdentification = ReqBATID | All,

		Complete = ReqComplete | All,

		/// <summary>
		/// ReadAlways is 199, that is All (128), ReadCompleteLog (64) and the three request bits.
		/// </summary>
		ReadAlways = 0b011000111,

		ReadCompleteLog = 0b001000000,

		ReqTRACKING = 1 << 0,

		ReqBATID = 1 << 1,

		ReqComplete = 1 << 2,

		/// <summary>
		/// The debug display: registers read and shown only for debugging.
		/// </summary>
		Debug = 1 << 8,

		/// <summary>
		/// The debug display of FENRETO's data; its plug-in adds Debug to it.
		/// </summary>
		FenretoDebug = 1 << 9
	}
}
