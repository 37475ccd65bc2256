/*
 * Sends code 0x01 and parses the reply into a GetVersionAndProtectionResponse.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class GetVersionAndProtection : Command
    {
        public const byte CommandCode = 0x01;
        public const Features Feature = Features.GetVersion;

        public GetVersionAndProtection(ICommunication comm)
            : base(comm)
        {
        }

        protected override T Execute<T>(Func<byte[], T> parse)
        {
            Send(CommandCode);

            // The reply has a fixed size: exactly 3 bytes are read rather than a block, and then
            // the response end is checked.
            var bytes = Read(3);

            CheckResponseEnd();

            return parse(bytes);
        }

        public static GetVersionAndProtectionResponse Do(ICommunication comm)
        {
            var command = new GetVersionAndProtection(comm);

            return command.Execute<GetVersionAndProtectionResponse>(Response<GetVersionAndProtectionResponse>.Parse);
        }
    }
}
