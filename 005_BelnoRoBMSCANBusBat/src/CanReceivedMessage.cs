/*
 * Parses a CAN frame made of a 4-byte ID in platform byte order, a length byte, and that many data
 * bytes from offset 5; input that is too short throws.
 */
namespace BelnoRo.BMS.CANBus_Bat
{
    internal class CanReceivedMessage
    {

        public uint CanMessageID { get; private set; }
        public byte DataLength { get; private set; }
        public byte[] MessageData { get; private set; }


        public CanReceivedMessage(byte[] data)
        {
            CanMessageID = System.BitConverter.ToUInt32(data, 0);
            DataLength = data[4];
            MessageData = new byte[DataLength];

            System.Array.Copy(data, 5, MessageData, 0, DataLength);
        }
    }
}
