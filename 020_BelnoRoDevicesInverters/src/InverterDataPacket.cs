using BelnoRo.Core;
using BelnoRo.Core.Devices.Drivers;

namespace BelnoRo.Devices.Inverters
{
    /// <summary>
    /// One packet of inverter data as the device hands it to the inverter driver: a reply to the
    /// transaction PacketID or an asynchronous status, and its part number FollowID (0 starts a
    /// message, later parts continue it).
    /// </summary>
    public class InverterDataPacket
    {
        public InverterDataPacket(DischargerCommType classification, byte packetID, byte followID, byte[] data)
        {
            Classification = classification;
            PacketID = packetID;
            FollowID = followID;
            Data = data ?? new byte[0];
        }

        public DischargerCommType Classification { get; }
        public byte PacketID { get; }
        public byte FollowID { get; }
        public byte[] Data { get; }

        public override string ToString()
        {
            return Utils.Format("{0} {1}.{2}: {3}", Classification, PacketID, FollowID, Utils.ToAsciiArray(Data, ":", "X2"));
        }
    }
}
