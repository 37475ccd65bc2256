/*
 * Writes a byte array to the target at an address: it sends code 0x31, the address bytes, then the
 * data through SendBlock.
 */
using System;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class WriteMemory : Command
    {
        public const byte CommandCode = 0x31;
        public const Features Feature = Features.WriteMemory;

        public uint Address { get; private set; }
        public byte[] Data { get; private set; }

        public WriteMemory(ICommunication comm, UInt32 address, byte[] data)
            : base(comm)
        {
            // The address, null data and the data length are all checked in the constructor, so Do
            // throws before anything is sent for bad input.
            address.ValidateAddress();

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            data.Length.ValidateLength(true);
            Address = address;
            Data = data;
        }

        protected override bool Execute()
        {
            Send(CommandCode);
            Send(Address.ToBytes());
            SendBlock(Data);

            // Returns true whenever the sends finish without throwing.
            return true;
        }

        public static bool Do(ICommunication comm, uint address, byte[] data)
        {
            var command = new WriteMemory(comm, address, data);

            return command.Execute();
        }
    }
}
