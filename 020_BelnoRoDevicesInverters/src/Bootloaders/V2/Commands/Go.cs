/*
 * Sends the Go command, code 0x21, followed by a start address, and reports success.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class Go : Command
    {
        public const byte CommandCode = 0x21;
        public const Features Feature = Features.Go;

        public UInt32 StartAddress { get; private set; }

        public Go(ICommunication comm, UInt32 startAddress)
            : base(comm)
        {
            // Zero is rejected in the constructor, so Do throws ArgumentException before anything
            // is sent.
            if (startAddress == 0)
            {
                throw new ArgumentException(string.Format("Invalid start address {0}", startAddress));
            }
            StartAddress = startAddress;
        }

        protected override bool Execute()
        {
            // Only the sending of the address is inside the try; a timeout while sending the code
            // itself still propagates.
            Send(CommandCode);
            try
            {
                Send(StartAddress.ToBytes());
            }
            catch (TimeoutException)
            {
                // The microcontroller jumps directly to user code after receiving the start
                // address bytes so the communication can be interrupted.

                return true;
            }
            // Both paths return true; a failure other than a timeout while sending the address
            // leaves as an exception.
            return true;
        }

        public static bool Do(ICommunication comm, uint startAddress)
        {
            var command = new Go(comm, startAddress);

            return command.Execute();
        }
    }
}
