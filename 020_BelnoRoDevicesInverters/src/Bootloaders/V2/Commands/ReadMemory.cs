/*
 * Reads Length bytes from the target at Address: it sends code 0x11, the address bytes and the
 * length, then reads that many bytes and parses them; Do returns only the parsed Data.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class ReadMemory : Command
    {
        public const byte CommandCode = 0x11;
        public const Features Feature = Features.ReadMemory;

        public UInt32 Address { get; private set; }
        public Byte Length { get; private set; }

        public ReadMemory(ICommunication comm, UInt32 address, int length)
            : base(comm)
        {
            // The length is validated while it is still an int, before it is narrowed to a byte.
            length.ValidateLength(true);
            address.ValidateAddress();

            Address = address;
            Length = (byte)length;
        }

        protected override T Execute<T>(Func<byte[], T> parse)
        {
            Send(CommandCode);
            Send(Address.ToBytes());
            SendLength(Length);

            // Unlike Get, no CheckResponseEnd follows the read.
            var bytes = Read(Length);

            return parse(bytes);
        }

        public static byte[] Do(ICommunication comm, uint address, int length)
        {
            var command = new ReadMemory(comm, address, length);

            return command.Execute<ReadMemoryResponse>(Response<ReadMemoryResponse>.Parse).Data;
        }
    }
}
