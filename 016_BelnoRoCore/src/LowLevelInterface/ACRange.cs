/*
 * Values are the named AC voltage times 100, for example AC_230 is 23000; AC_AUTO is 0.
 */
namespace BelnoRo.Core.LowLevelInterface
{
	public enum ACRange
	{
		AC_230 = 23000,
		AC_115 = 11500,
		AC_AUTO = 0,
	}
}
