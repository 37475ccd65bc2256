/*
 * Extends a BMS response with data completeness and packet error code checksum results.
 */
namespace BelnoRo.Core.Devices.Channels.BMS
{
    public interface ISBSResponse : IBMSResponse
    {
        bool DataComplete { get; }
        byte ReceivedChecksum { get; }
        byte CalculatedChecksum { get; }
        bool ValidPEC { get; }
    }
}
