/*
 * Sends code 0x63 followed by a block of page numbers converted by ToPageList.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class WriteProtect : Command
    {
        public const byte CommandCode = 0x63;
        public const Features Feature = Features.WriteProtection;

        public Byte[] Pages { get; private set; }

        public WriteProtect(ICommunication comm, int[] pages)
            : base(comm)
        {
            // A null page list throws ArgumentNullException in the constructor, before any byte is
            // sent.
            if (pages == null)
            {
                throw new ArgumentNullException("pages");
            }
            // ToPageList yields bytes, and SendBlock sends them after the code.
            Pages = pages.ToPageList();
        }

        protected override bool Execute()
        {
            Send(CommandCode);
            SendBlock(Pages);

            return true;
        }

        public static bool Do(ICommunication comm, int[] pageList)
        {
            var command = new WriteProtect(comm, pageList);

            return command.Execute();
        }
    }
}
