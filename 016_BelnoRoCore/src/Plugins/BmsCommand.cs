/*
 * BMS command codes. Values 0 to 4 are actions, ReadBms sets the top bit, and its read variants
 * add 1 to 3.
 */
namespace BelnoRo.Core.Plugins
{
	public enum BmsCommand : uint
	{
		UpdateRtcTime = 0b00u,
		EraseEventLog = 0b01u,
		DisableChargeControl = 0b10u,
		GotoTransportMode = 0b11u,
		RestartFirmware = 0b100u,

		TestStart = 0x3fffffff,
		TestStartLogReadout = 0x40000000,
		ReadBms = 0x80000000u,
		ReadBmsTracking = ReadBms + 1,
		ReadBmsEventLog = ReadBms + 0b10,
		ReadBmsIdentification = ReadBms + 0b11
	}
}
