/*
 * Represents one queued BMS request and delivers its outcome. The factory methods build read,
 * write and write/read transactions, and the configuration's framer shapes their payload and
 * expected read length at construction. Once the device answers, IsValidResponse matches the
 * packet to this request. TrySendResponse or TrySendNoResponse then wraps the result in a
 * BMSResponse, passes it through the framer's FrameResponse and invokes the callback. The last
 * packet and response are kept for log messages.
 */
using System;
using System.IO;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Core.Devices.Channels.BMS
{
    public class BMSTransaction : ITransaction
    {
        /// <summary>
        /// Shared by all transactions; each constructor call takes the next value from it for ID.
        /// </summary>
        private static readonly AtomicInt _counter = new AtomicInt();

        private BMSTransaction(BMSChannelConfiguration channelConfiguration, BMSAction action, Channel channel, int register, byte[] data, int length, Action<object, IBMSResponse> callback)
        {
            ID = _counter.Increment();

            ChannelConfiguration = channelConfiguration;
            Action = action;
            Channel = channel;
            Callback = callback;
            Register = register;

            // If Framer is null, as when Custom has no CustomFramer, length and data stay
            // unframed. E.g. an SBS read of 4 bytes gets Length 5, or 6 with PEC.
            var framer = channelConfiguration?.Framer;
            Length = framer?.CalculateReadLength(length) ?? length;
            Data = framer?.FrameTransmitData(action, register, data) ?? data;
        }

        private BMSTransaction(BMSChannelConfiguration channelConfiguration, BMSAction action, Channel channel, int register, byte[] data, int length, int readlength, Action<object, IBMSResponse> callback)
            : this(channelConfiguration, action, channel, register, data, length, callback)
        {
            // Only the WriteRead overload sets this, and the value is kept unframed.
            Readlength = readlength;
        }

        public int ID { get; }
        public BMSChannelConfiguration ChannelConfiguration { get; }
        public BMSAction Action { get; }
        public Channel Channel { get; }
        public int Register { get; }
        public int Length { get; }
        public byte[] Data { get; }
        public int Readlength { get; }
        public bool MustRetry => true;

        public void TrySendResponse(ref DataPacket packet, BMSCommunication iface)
        {
            // An empty payload is replaced by the packet's first byte. With nCount 0, BMSResponse
            // then keeps no data and reads that byte as FailureCode.
            var data = packet.GetBytes();
            if (data != null && data.Length == 0)
            {
                data = new byte[] {packet[0]};
            }

            InvokeCallback(new BMSResponse(iface, this, data, packet.nCount), out var ex);
            // Only a BMSOperationException from the callback escapes; other exceptions were
            // already logged in InvokeCallback.
            if (ex is BMSOperationException)
            {
                throw ex;
            }
        }

        public bool IsValidResponse(ref DataPacket packet)
        {
            // Stored even when the match fails, for diagnostics.
            LastDataPacket = packet;

            // Bit 0x20 of nDevice is cleared before comparing with Channel, and only the low four
            // bits of nReadWrite give the action.
            var channel = (Channel) (packet.nDevice & ~0x20);
            var action = (BMSAction) (packet.nReadWrite & 0xF);

            // WriteRead skips the register check, because its register is not sent to the device.
            var result = action == Action && channel == Channel && (action == BMSAction.WriteRead || Register == packet.nStartAddress);
            return result;
        }

        public void TrySendNoResponse(BMSCommunication iface)
        {
            // This byte is passed with length 0, so the response has empty Data and takes its
            // FailureCode from it. Success is then false unless Length is 0.
            var data = new byte[] {0xFD};

            InvokeCallback(new BMSResponse(iface, this, data, 0), out var ex);
            if (ex is BMSOperationException)
            {
                throw ex;
            }
        }

        private void InvokeCallback(BMSResponse response, out Exception ex)
        {
            // Stored before the callback, so log messages can show it even when the callback
            // throws.
            LastBmsResponse = response;

            ex = null;
            try
            {
                // These three codes are logged as an IOException naming this transaction and
                // response; the callback still runs afterwards.
                if (response.FailureCode == FailureCode.GeneralFailure 
                ||  response.FailureCode == FailureCode.PeriphDisabled
                ||  response.FailureCode == FailureCode.InvalidArgument)
                {
                    response.Logger?.Log(Source.BMSCommunication, new IOException($"communication failed:\r\n{this}\r\n{response}"), "hanging BMS comm peripheral found");
                }

                if (Callback != null)
                {
                    // The framer may replace the response, e.g. SbsFramer wraps it in an
                    // SBSResponse, so SBS callbacks receive the decoded data.
                    Callback?.Invoke(this, ChannelConfiguration.Framer.FrameResponse(response));
                }
                else
                {
                    response.Logger?.LogDebug(Source.BMSCommunication, "No callback for BMS call");
                }
            }
            catch (Exception x)
            {
                // Exceptions are logged and handed back through ex rather than thrown.
                ex = x;
                response.Logger?.Log(Source.BMSCommunication, x, "BMS Response Processing");
            }
        }

        public BMSResponse LastBmsResponse { get; private set; }

        public DataPacket LastDataPacket { get; private set; }

        public object LastResponse => LastBmsResponse;
        /// <summary>
        /// -1 marks a response whose Data is null.
        /// </summary>
        public string LastResponseStatsString => LastBmsResponse == null ? null : $"{LastBmsResponse.FailureCode} (length: {LastBmsResponse.Data?.Length ?? -1})";
        public bool AllowedToLog => true;

        public static BMSTransaction CreateRead(Channel channel, BMSChannelConfiguration channelConfiguration, int register, int length, Action<object, IBMSResponse> callback)
        {
            return new BMSTransaction(channelConfiguration, BMSAction.Read, channel, register, null, length, callback);
        }

        public static BMSTransaction CreateWrite(Channel channel, BMSChannelConfiguration channelConfiguration, int register, byte[] data, Action<object, IBMSResponse> callback)
        {
            // Null data throws here; Write in BMSCommunication turns that into a false return.
            return new BMSTransaction(channelConfiguration, BMSAction.Write, channel, register, data, data.Length, callback);
        }

        internal static BMSTransaction CreateWriteRead(Channel channel, BMSChannelConfiguration channelConfiguration, int register, byte[] writeData, int readLength, Action<object, IBMSResponse> callback)
        {
            // The write data length is framed into Length; readLength goes to Readlength as given.
            return new BMSTransaction(channelConfiguration, BMSAction.WriteRead, channel, register, writeData, writeData.Length, readLength, callback);
        }

        public string StatsString => $"{Action} (0x{ChannelConfiguration.BusAddress:x2} - {Register} - {ChannelConfiguration.Mode.ToReadable()})";

        public override string ToString()
        {
            return
                $"BMSTransaction: {Action} -> {Channel}:(addr: 0x{ChannelConfiguration.Address:X2} / 0x{ChannelConfiguration.BusAddress:X2}) reg: {Register} / 0x{Register:X2} ({Length} : {Data?.ToAsciiArray(":", "X2") ?? "<NO DATA>"}) mode: {ChannelConfiguration.Mode} - callback: {Callback?.Method.Name}()";
        }

        private event Action<object, IBMSResponse> Callback;
    }
}
