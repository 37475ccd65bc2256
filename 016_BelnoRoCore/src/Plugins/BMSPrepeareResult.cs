/*
 * Result codes of BMS preparation, also passed to IFirmwareUpdate callbacks.
 */
namespace BelnoRo.Core.Plugins
{
    public enum BMSPrepeareResult
	{
		Success,
		InvalidCable,
		CommunicationError,
		ProgrammingFailure,
		Busy
	}
}
