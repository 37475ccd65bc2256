/*
 * Requests the ID with code 0x02: it sends the code, reads one reply block, checks the end of the
 * response and parses the bytes into a GetIDResponse through Do.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class GetID : Command
    {
        public const byte CommandCode = 0x02;
        public const Features Feature = Features.GetID;

        public GetID(ICommunication comm)
            : base(comm)
        {
        }

        protected override T Execute<T>(Func<byte[], T> parse)
        {
            Send(CommandCode);

            var bytes = ReadBlock();

            CheckResponseEnd();

            // Parsing follows the end check, so the bytes are used only after the response end has
            // been read.
            return parse(bytes);
        }

        public static GetIDResponse Do(ICommunication comm)
        {
            var command = new GetID(comm);

            return command.Execute<GetIDResponse>(Response<GetIDResponse>.Parse);
        }
    }
}
