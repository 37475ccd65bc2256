/*
 * Tester power switch where Enabled is 0 and Disabled is 1.
 */
namespace BelnoRo.Core.LowLevelInterface
{
	public enum TesterPower
	{
		Enabled = 0,
		Disabled = 1,
	}
}
