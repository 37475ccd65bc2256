using System;
using System.Linq;

namespace DalteVo.Firmware.LibUSB
{
    /// <summary>
    /// The stream packet used to send commands via the large packet extension.
    /// Data is contained within a byte array. It's length is stored in the lower 15 bits of the packets length.
    /// The top bit of the length signals that we want to write data.
    /// </summary>
    public class BlStreamPacket
    {
        // Write request or read request
        private readonly bool _write;

        // Length of write or read data
        private readonly ushort _length;
        
        // Command or response ID
        private readonly byte _cmdOrResponse;

        // Data to write or null on read commands
        private readonly byte[] _data;

        /// <summary>
        /// Encode packet from a communication packet
        /// </summary>
        internal BlStreamPacket(CommunicationPacket packet)
        {
            // Requests carry the command ID where the stream header puts its command byte, so the
            // bootloader sees the same code as in vendor requests.
            _cmdOrResponse = packet.Address;
            // A packet that carries data is a write; one with only a length asks the bootloader to
            // send that many bytes back.
            _write = packet.Data != null;
            // Writes encode the payload size and reads the size requested; only the low 15 bits
            // survive packing, since bit 15 is the write flag.
            _length = (ushort) (packet.Data?.Length ?? packet.Length);
            _data = packet.Data;
        }

        /// <summary>
        /// Decode packet from an array of bytes
        /// </summary>
        internal BlStreamPacket(byte[] data)
        {
            // Decoding reads the raw little-endian length without masking bit 15, so a reply with
            // that bit set yields a length over 32767.
            _length = BitConverter.ToUInt16(data, 0);
            _cmdOrResponse = data[2];
            // Take stops at the end of the buffer, so a length larger than what follows the 3-byte
            // header yields fewer bytes instead of throwing.
            _data = data.Skip(3).Take(_length).ToArray();
        }
        
        /// <summary>
        /// The received length or the length to receive (e.g. read flash from a specified location).
        /// This includes the length of the data, not the length of the header!
        /// </summary>
        public ushort Length => _length;

        /// <summary>
        /// Command sent to the bootloader.
        /// </summary>
        public byte CommandResponse => _cmdOrResponse;

        /// <summary>
        /// Received data
        /// </summary>
        public byte[] ReceivedData => _data;

        /// <summary>
        /// Data, packed length and top bit of length and command
        ///  The top bit of the length signals that we want to write data.
        /// </summary>
        public byte[] RawPacket => BitConverter.GetBytes((ushort)(_length | ((_write ? 1 : 0) << 15)))
            .Concat(new[] {_cmdOrResponse})
            .Concat(_data ?? new byte[0]).ToArray();
    }
}
