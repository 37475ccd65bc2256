using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.Devices.Inverters.Versions.V4
{
    /// <summary>
    /// A binary V4 message. A command is its letter, the sync ID and its arguments as 32-bit
    /// little-endian words. A reply starts with its letter and its payload length (16-bit little
    /// endian) and may arrive split over several data packets, which AddData joins.
    /// </summary>
    public class DischargerPacket
    {
        private const int ReplyHeaderLength = 3;
        private readonly List<byte> _received = new List<byte>();

        /// <summary>
        /// Starts a reply with its first data packet (FollowID 0); AddData then adds that packet
        /// and the following ones.
        /// </summary>
        public DischargerPacket(InverterDataPacket first)
        {
            PacketID = first.PacketID;
        }

        private DischargerPacket(byte[] outputData)
        {
            OutputData = outputData;
            CommandResponseCode = (char)outputData[0];
            Data = outputData.Skip(2).ToArray();
        }

        public byte PacketID { get; }
        public char CommandResponseCode { get; private set; }

        /// <summary>
        /// The payload: the reply's data, or the command's arguments.
        /// </summary>
        public byte[] Data { get; private set; } = new byte[0];

        /// <summary>
        /// The bytes of a command as they are sent.
        /// </summary>
        public byte[] OutputData { get; }

        /// <summary>
        /// Adds the data of the next packet; true once the whole reply has arrived.
        /// </summary>
        public bool AddData(InverterDataPacket packet)
        {
            _received.AddRange(packet.Data);
            if (_received.Count < ReplyHeaderLength)
                return false;

            var length = _received[1] | _received[2] << 8;
            if (_received.Count < ReplyHeaderLength + length)
                return false;

            CommandResponseCode = (char)_received[0];
            Data = _received.Skip(ReplyHeaderLength).Take(length).ToArray();
            return true;
        }

        public static DischargerPacket CreateCommandPacket(byte syncID, char command, params uint[] args)
        {
            return new DischargerPacket(new[] { (byte)command, syncID }.Concat(args.SelectMany(BitConverter.GetBytes)).ToArray());
        }

        public override string ToString()
        {
            return $"{CommandResponseCode} ({PacketID}): {BitConverter.ToString(Data)}";
        }
    }
}
