/*
 * A packet ID paired with its payload bytes as one transaction.
 */
namespace BelnoRo.Devices.Inverters
{
    public interface IInverterTransaction
    {
        byte PacketID { get; }
        byte[] Data { get; }
    }
}
