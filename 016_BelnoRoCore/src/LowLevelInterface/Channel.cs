/*
 * Slot channel IDs: None is -1, A is 0, B is 1, Max is 2, and the extended channels are 10 and 11.
 */
namespace BelnoRo.Core.LowLevelInterface
{
    public enum Channel
	{
		None = -1,
		A,
		B,

		Max,
		//extended channels
		ExtendedA = 10,
		ExtendedB = 11
	}
}
