/*
 * Log severities held in one byte, ordered from Debug (0) to Error (3).
 */
namespace BelnoRo.Core.Logging
{
	public enum Level : byte
	{
		Debug,

		Info,

		Warning,

		Error
	}
}
