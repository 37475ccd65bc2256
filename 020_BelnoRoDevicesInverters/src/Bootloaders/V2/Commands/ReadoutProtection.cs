/*
 * Sends code 0x82 and then reads bytes until an Ack arrives, discarding every other byte; Execute
 * returns true once it does.
 */
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class ReadoutProtection : Command
    {
        public const byte CommandCode = 0x82;
        public const Features Feature = Features.ReadProtection;

        public ReadoutProtection(ICommunication comm)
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
            var command = new ReadoutProtection(comm);

            return command.Execute();
        }
    }
}
