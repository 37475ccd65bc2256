/*
 * Sends code 0x73 and then reads bytes until an Ack arrives, discarding every other byte; Execute
 * returns true once it does.
 */
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class WriteUnprotect : Command
    {
        public const byte CommandCode = 0x73;
        public const Features Feature = Features.WriteUnprotect;

        public WriteUnprotect(ICommunication comm)
            : base(comm)
        {
        }

        protected override bool Execute()
        {
            Send(CommandCode);
            while (GetChar() != ResponseCode.Ack.GetByte()) ;
            return true;
        }

        public static bool Do(ICommunication comm)
        {
            var command = new WriteUnprotect(comm);

            return command.Execute();
        }
    }
}
