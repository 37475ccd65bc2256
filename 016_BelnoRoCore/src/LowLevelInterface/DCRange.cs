/*
 * Values are the named DC voltage times 100, for example DC_48 is 4800; DC_AUTO is 0.
 */
namespace BelnoRo.Core.LowLevelInterface
{
	public enum DCRange
	{
		DC_48 = 4800,
		DC_24 = 2400,
		DC_AUTO = 0,
	}
}
