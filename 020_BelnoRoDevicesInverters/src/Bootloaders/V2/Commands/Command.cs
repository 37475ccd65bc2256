using System;
using System.Linq;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    /// <summary>
    /// One command of the serial bootloader: the command code goes out with its complement, and
    /// every part sent after it with an XOR checksum; the bootloader acknowledges each part.
    /// </summary>
    public abstract class Command
    {
        protected Command(ICommunication comm)
        {
            Comm = comm ?? throw new ArgumentNullException(nameof(comm));
        }

        protected ICommunication Comm { get; }

        protected virtual bool Execute()
        {
            throw new NotSupportedException(GetType().Name + " returns data");
        }

        protected virtual T Execute<T>(Func<byte[], T> parse)
        {
            throw new NotSupportedException(GetType().Name + " returns no data");
        }

        /// <summary>
        /// Sends the command code and its complement, e.g. 0x11 goes out as 11 EE.
        /// </summary>
        protected void Send(byte commandCode)
        {
            Comm.ResetInput();
            SendWithComplement(commandCode);
        }

        /// <summary>
        /// Sends the parts as one frame followed by the XOR of all its bytes.
        /// </summary>
        protected void Send(params byte[][] parts)
        {
            var frame = parts.SelectMany(p => p).ToArray();
            Acknowledge(Comm.WriteRead(frame.Concat(new[] { frame.Aggregate((byte)0, (x, b) => (byte)(x ^ b)) }).ToArray(), 1)[0]);
        }

        /// <summary>
        /// Sends a byte count as the count less one and its complement; 0 stands for 256.
        /// </summary>
        protected void SendLength(byte length)
        {
            SendWithComplement((byte)(length - 1));
        }

        /// <summary>
        /// Sends the data preceded by its length less one, with the checksum over both.
        /// </summary>
        protected void SendBlock(byte[] data)
        {
            Send(new[] { (byte)(data.Length - 1) }, data);
        }

        protected byte[] Read(int length)
        {
            return Comm.Read(length);
        }

        /// <summary>
        /// Reads a reply that starts with its length less one.
        /// </summary>
        protected byte[] ReadBlock()
        {
            return Read(GetChar() + 1);
        }

        protected void CheckResponseEnd()
        {
            Acknowledge(GetChar());
        }

        protected int GetChar()
        {
            return Comm.GetChar();
        }

        private void SendWithComplement(byte value)
        {
            Acknowledge(Comm.WriteRead(new[] { value, (byte)~value }, 1)[0]);
        }

        /// <summary>
        /// Anything but an Ack, a Nack included, means the bootloader refused the command.
        /// </summary>
        private void Acknowledge(int answer)
        {
            if (answer != ResponseCode.Ack.GetByte())
                throw new NotSupportedException($"{GetType().Name} refused by the bootloader (0x{answer:X2})");
        }
    }
}
