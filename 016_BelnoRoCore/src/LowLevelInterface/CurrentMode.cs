/*
 * Current waveform modes. Default and RectifiedSine share the value 0, so they are the same mode.
 */
namespace BelnoRo.Core.LowLevelInterface
{
	public enum CurrentMode
	{
		Default = 0,
		RectifiedSine = 0,
		RectifiedSineNoDeadTime = 1,
		BlockWave = 2,
		ConstCurrentWithLatch = 3,
		ConstCurrentWithLatchNoBuffer = 4,
		ConstCurNoVrefComp = 5,
		ConstCurrentNoLatch = 6,
	}
}
