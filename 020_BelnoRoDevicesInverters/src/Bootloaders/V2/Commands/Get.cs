/*
 * Requests the bootloader's Get data with code 0x00, reads the reply block, checks the end of the
 * response and parses the bytes into a GetResponse.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class Get : Command
    {
        public const byte CommandCode = 0x00;
        public const Features Feature = Features.Get;

        public Get(ICommunication comm)
            : base(comm)
        {
        }

        protected override T Execute<T>(Func<byte[], T> parse)
        {
            Send(CommandCode);

            var bytes = ReadBlock();

            CheckResponseEnd();

            // The block is parsed only after CheckResponseEnd has returned.
            return parse(bytes);
        }

        public static GetResponse Do(ICommunication comm)
        {
            var command = new Get(comm);

            return command.Execute<GetResponse>(Response<GetResponse>.Parse);
        }
    }
}
