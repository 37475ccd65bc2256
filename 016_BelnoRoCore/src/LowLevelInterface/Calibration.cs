/*
 * Calibration switch where Enable is 0 and Disable is 1.
 */
namespace BelnoRo.Core.LowLevelInterface
{
	public enum Calibration
	{
		Enable = 0,
		Disable = 1,
	}
}
