// Stand-in for the BMS bus between an analyzer's BMS port and the battery (SMBus/I2C), with the
// devices on it. No hardware is rebuilt: each device answers the transfers addressed to it.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// A device on the bus, found by its 7-bit address.
    /// </summary>
    public interface IDemoBusDevice
    {
        byte Address { get; }

        /// <summary>
        /// One transfer as it comes over the bus: the bytes written (framed as the configuration
        /// frames them) and the number of bytes the master reads. Gives the bytes the device sends
        /// back, or the failure the master sees.
        /// </summary>
        FailureCode Transfer(BMSAction action, BMSChannelConfiguration config, int register, byte[] data, int length, out byte[] reply);
    }

    /// <summary>
    /// The bus of one channel: a transfer goes to the device of the configuration's address, or is
    /// not acknowledged (DeviceNak) when no device has that address. It is answered about a
    /// millisecond later on another thread, as the analyzer reports a finished transfer.
    /// </summary>
    public class DemoBmsBus
    {
        private const int TransferTimeMs = 1;

        private readonly ConcurrentDictionary<byte, IDemoBusDevice> _devices = new ConcurrentDictionary<byte, IDemoBusDevice>();

        public void Attach(IDemoBusDevice device) => _devices[device.Address] = device;

        public bool Transfer(Channel channel, BMSAction action, BMSChannelConfiguration config, int register, byte[] data, int length, Action<DataPacket> report)
        {
            if (config == null)
            {
                return false;
            }

            Task.Run(() =>
            {
                Thread.Sleep(TransferTimeMs);
                report(Answer(channel, action, config, register, data ?? new byte[0], length));
            });
            return true;
        }

        /// <summary>
        /// A write that the device takes is answered with one status byte, as the analyzer does; a
        /// failure carries its code as the only byte and no count.
        /// </summary>
        private DataPacket Answer(Channel channel, BMSAction action, BMSChannelConfiguration config, int register, byte[] data, int length)
        {
            byte[] reply = null;
            FailureCode result;
            try
            {
                result = _devices.TryGetValue(config.Address, out var device)
                    ? device.Transfer(action, config, register, data, length, out reply)
                    : FailureCode.DeviceNak;
            }
            catch (Exception)
            {
                result = FailureCode.BusError;
            }

            if (result == FailureCode.None && action == BMSAction.Write)
            {
                reply = new[] { (byte)FailureCode.None };
            }

            var bytes = result == FailureCode.None ? reply ?? new byte[0] : new byte[0];
            return new DataPacket
            {
                nDevice = (byte)channel,
                nReadWrite = (byte)action,
                nStartAddress = (byte)register,
                nCount = (byte)bytes.Length,
                ErrorCode = result,
                Data = bytes.Length > 0 ? bytes : new[] { (byte)result }
            };
        }
    }

    /// <summary>
    /// An SMBus device: it answers a register read with a word (low byte first) or a block (its
    /// count byte first), and takes word and block writes. With the packet error code
    /// (SbsWithPec) it appends the CRC-8 of the whole transfer to what it sends and refuses a
    /// write whose code does not match.
    /// </summary>
    public abstract class SmBusDevice : IDemoBusDevice
    {
        private static readonly ChecksumCRC8 Pec = new ChecksumCRC8(ChecksumCRC8.PolynominalStandard);

        public abstract byte Address { get; }

        /// <summary>
        /// The register's bytes; block tells whether it is read as a block.
        /// </summary>
        protected abstract FailureCode Read(int register, out byte[] value, out bool block);

        protected abstract FailureCode Write(int register, byte[] value);

        public FailureCode Transfer(BMSAction action, BMSChannelConfiguration config, int register, byte[] data, int length, out byte[] reply)
        {
            reply = null;
            var withPec = config.SoftwareExtension == BMSExtensionMode.SbsWithPec;
            var busAddress = (byte)(Address << 1);
            switch (action)
            {
                case BMSAction.Read:
                    var result = Read(register, out var value, out var block);
                    if (result != FailureCode.None)
                    {
                        return result;
                    }

                    // the master stops after the bytes it reads
                    reply = (block ? new[] { (byte)value.Length }.Concat(value) : value).Take(withPec ? length - 1 : length).ToArray();
                    if (withPec)
                    {
                        reply = reply.Concat(new[] { Pec.CalculateStd(new[] { busAddress, (byte)register, (byte)(busAddress | 1) }.Concat(reply).ToArray()) }).ToArray();
                    }
                    return FailureCode.None;
                case BMSAction.Write:
                    if (withPec)
                    {
                        if (data.Length < 2 || Pec.CalculateStd(new[] { busAddress, (byte)register }.Concat(data.Take(data.Length - 1)).ToArray()) != data[data.Length - 1])
                        {
                            return FailureCode.PecError;
                        }
                        data = data.Take(data.Length - 1).ToArray();
                    }

                    // a word is written as it is, a block with its count byte first
                    return Write(register, data.Length == 2 ? data : data.Skip(1).Take(data.Length > 0 ? data[0] : 0).ToArray());
                default:
                    return FailureCode.DataNak;
            }
        }
    }
}
