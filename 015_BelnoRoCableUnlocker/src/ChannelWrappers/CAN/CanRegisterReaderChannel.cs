/*
 * Wraps an underlying BMS channel so that register reads and writes reach a battery device over
 * CAN, through a cable adapter that is driven by I2C transfers. Each request is cut into CAN
 * packets that are written to the adapter's send-data address, and each reply is fetched as an
 * 18-byte read from its receive-data address. A read builds a BMSBufferMerger and loops through
 * send packet, read reply and ProcessPacket until the merger reports completion. A write builds a
 * BMSBufferSplitter and loops through send packet and read echo until the last packet is
 * confirmed. Both loops run as chained callbacks on the base channel and share one caller
 * callback, one retry budget and the last sent and received messages, so a new request overwrites
 * the state of any unfinished one. Failures retry after a timer delay of 50 and end in a failed
 * CANBMSResponse once the budget is spent.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN
{
    /// <summary>
    /// Acts as an IBMSChannel for callers while using the SbsFramer base for Config,
    /// CalculateReadLength, FrameTransmitData and FrameResponse; the raw adapter traffic goes
    /// through BaseChannel.
    /// </summary>
    internal class CanRegisterReaderChannel : SbsFramer, IBMSChannel
    {
        #region Field and members

        /// <summary>
        /// Device address placed in both configurations below; it becomes merger.DeviceAddress and
        /// splitter DeviceAddress through Config.Address.
        /// </summary>
        internal const byte CanDataAddress = 0x50;

        /// <summary>
        /// Used for every raw transfer to the adapter's send and receive addresses; unlike the read
        /// config it sets no InternalNackRetryCount.
        /// </summary>
        internal static readonly BMSChannelConfiguration CanBmsChannelConfiguration = new BMSChannelConfiguration
        {
            Address = CanDataAddress,
            Mode = BMSModeRegister.Hardware, 
            SoftwareExtension = BMSExtensionMode.Mode2
        };

        /// <summary>
        /// Default Config for this framer: passed to the base constructor and used as the fallback
        /// when neither the caller nor an earlier call supplied a configuration.
        /// </summary>
        internal static readonly BMSChannelConfiguration CanBmsChannelReadConfig = new BMSChannelConfiguration
                                                                                   {
                                                                                       Address = CanDataAddress,
                                                                                       Mode = BMSModeRegister.Hardware, 
                                                                                       InternalNackRetryCount = 10, 
                                                                                       SoftwareExtension = BMSExtensionMode.Mode2
                                                                                   };

        // maximum time to send multiple false packets before exiting out of the loop.
        private const uint MAX_READ_TRYS_BLOCK_MULTIPLIER = 10;
        /// <summary>
        /// Shared failure budget for the current transfer, set to 10 times the number of blocks
        /// when a read or write starts and decremented on each failure; for example a 3-block read
        /// may fail 30 times in total before the error callback. It is unsigned, so it is only
        /// compared after being decremented.
        /// </summary>
        private uint _readTrys = 0;
        /// <summary>
        /// Number of consecutive read retries that only re-poll the receive address before the read
        /// path falls back to resetting the FIFO and resending the request.
        /// </summary>
        private const uint MAX_READ_TRYS_BEFORE_RESEND = 5;
        /// <summary>
        /// Counts read retries since the last resend; it is cleared when a block is accepted and
        /// when a resend is scheduled.
        /// </summary>
        private uint _readTrysResend = 0;
        /// <summary>
        /// Supplies DataChannel for the FIFO reset command and LastCableInfo for FullName.
        /// </summary>
        private readonly DeviceUnlocker _parent;
        private const bool _canForceReset = false;
        /// <summary>
        /// Holds the single caller callback; each BMSRead or BMSWrite replaces it and SendCallback
        /// empties it through InvokeAndClear.
        /// </summary>
        private readonly AtomicAction<object, IBMSResponse> _callback = new AtomicAction<object, IBMSResponse>();
        /// <summary>
        /// Active read transaction; it tracks the register, length and ReadIndex of the block to
        /// request next, and the reply data gathered so far.
        /// </summary>
        private readonly AtomicObject<BMSBufferMerger> _readMerge = new AtomicObject<BMSBufferMerger>();
        private readonly AtomicObject<BMSBufferSplitter> _writeSplitter = new AtomicObject<BMSBufferSplitter>();
        /// <summary>
        /// The last sent and last received messages are diagnostics only; they appear in the write
        /// index mismatch error and are cleared when a transfer starts.
        /// </summary>
        private readonly AtomicObject<CanSendMessages> _lastSendMessage = new AtomicObject<CanSendMessages>();
        private readonly AtomicObject<FENRETOCanReceivedMessage> _lastReceivedMessage = new AtomicObject<FENRETOCanReceivedMessage>();
        /// <summary>
        /// Set by ClaimChannel and cleared by the next BMSRead or BMSWrite, whose Reset result
        /// chooses whether the adapter FIFO is reset before that transfer.
        /// </summary>
        private readonly AtomicBool _firstCommunication = new AtomicBool();

        #endregion

        /// <summary>
        /// Calls the base constructor with the read configuration so that Config is set before any
        /// call arrives.
        /// </summary>
        internal CanRegisterReaderChannel(DeviceUnlocker unlocker, IBMSChannel baseChannel) : base(CanBmsChannelReadConfig)
        {
            this._parent = unlocker;
            this.BaseChannel = baseChannel;

            // Issues a FIFO reset at construction with an empty callback; its result is not
            // checked, so a failure here does not stop construction.
            DoResetFifo((sender, response) => {});
        }

        #region IBMSChannel implementation
        public IBMSChannel BaseChannel { get; }
        public CommunicationProtocol Protocol  => CommunicationProtocol.CAN;

        /// <summary>
        /// The filter is stored on the base channel, so setting it here changes logging for every
        /// user of that channel.
        /// </summary>
        public LogFilter Filter { get { return this.BaseChannel.Filter; } set { this.BaseChannel.Filter = value; } }

        public TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => this.BaseChannel?.LastBmsCommStatistics;

        /// <summary>
        /// Claiming marks the next transfer as the first one and drops stale diagnostics before
        /// delegating the claim itself.
        /// </summary>
        public bool ClaimChannel(IBMSClient plugin)
        {
            this._firstCommunication.Set();
            this._lastSendMessage.Reset();
            this._lastReceivedMessage.Reset();

            return this.BaseChannel.ClaimChannel(plugin);
            
        }

        public bool ReleaseChannel(IBMSClient plugin) { return this.BaseChannel.ReleaseChannel(plugin); }

        /// <summary>
        /// Resets the base channel, drops the active merger, splitter, caller callback and
        /// diagnostics, then fires a FIFO reset whose outcome is ignored. It returns true whatever
        /// the base reset returned.
        /// </summary>
        public bool BMSChannelReset(BMSChannelConfiguration config)
        {
            this.BaseChannel.BMSChannelReset(config);
            this._readMerge.Reset();
            this._writeSplitter.Reset();
            this._callback.Reset();
            this._lastSendMessage.Reset();
            this._lastReceivedMessage.Reset();

            this.DoResetFifo((sender, response) => {});

            return true;
        }

        /// <summary>
        /// Reads the whole register, using the register's own address and length.
        /// </summary>
        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            return this.BMSRead(config, reg.Register, reg.Length, callback);
        }

        public bool BMSRead(BMSChannelConfiguration config, byte address, byte length, Action<object, IBMSResponse> callback)
        {
            // Keeps the last configuration when null is passed and falls back to the read
            // configuration only if none was ever set.
            this.Config = config ?? this.Config ?? CanBmsChannelReadConfig;
            // The length adjusted by the framer is cast back to byte, so any value above 255 would
            // wrap.
            length = (byte)this.CalculateReadLength(length);
            this._callback.Set(callback);
            this._lastSendMessage.Reset();
            this._lastReceivedMessage.Reset();
            // The Mode2 flag given to the merger follows the chosen Config, not the fixed adapter
            // configuration.
            this._readMerge.Set(new BMSBufferMerger(this.Config.Address, address, length, (this.Config.SoftwareExtension == BMSExtensionMode.Mode2)));
            // The retry budget scales with the number of blocks the merger will request.
            this._readTrys = MAX_READ_TRYS_BLOCK_MULTIPLIER*this._readMerge.Value.TotalReadBlocks;
            this._readTrysResend = 0;

            // A forced start resets the FIFO first and returns whether that command was sent;
            // otherwise the first packet is sent at once and true is returned.
            return this.SendResetFIFO(true, this._firstCommunication.Reset());
        }

        /// <summary>
        /// Picks the read or write continuation and either runs it straight away with null response
        /// data or runs it after a FIFO reset. The null data reaches BMSWrite_FifoResetFinished,
        /// which treats it as success.
        /// </summary>
        private bool SendResetFIFO(bool read = true, bool force = false)
        {
            var debugLog = this.Config.DebugTransactions;
            if (read)
            {
                if (force)
                { return this.DoResetFifo(this.BMSRead_FifoResetFinished); } 
                else
                { this.BMSRead_FifoResetFinished(null, null); }
            }
            else
            {
                if (force)
                { return this.DoResetFifo(this.BMSWrite_FifoResetFinished); } 
                else
                { this.BMSWrite_FifoResetFinished(null, null); }
            }
            return true;
        }

        /// <summary>
        /// Sends the ResetFifo command on the unlocker's data channel, not on BaseChannel, and
        /// forwards the response with this wrapper as sender.
        /// </summary>
        internal bool DoResetFifo(Action<object, IBMSResponse> callback)
        {
            return this._parent.DataChannel.Settings.SendCommand(Commands.ResetFifo, response =>
                                                                                     {
                                                                                         callback?.Invoke(this, response);
                                                                                     });
        }

        /// <summary>
        /// The response of the FIFO reset is not checked on the read path; the request packet is
        /// sent even if the reset failed.
        /// </summary>
        private void BMSRead_FifoResetFinished(object sender, IBMSResponse data) { this.CreateSendReadPacket(this._readMerge, data); }

        private void CreateSendReadPacket(BMSBufferMerger merger, IBMSResponse data)
        {
            var debugLog = this.Config.DebugTransactions;
            // The request names the block at the merger's current ReadIndex, so after a Reset it
            // asks again from the first block.
            var pkt = CanMessages.CreateBMSReadSBSRegisterMessage(merger.DeviceAddress, merger.Address, merger.Length, merger.ReadIndex);
            this._lastSendMessage.Set(pkt);

            var buffer = pkt.GetDataBuffer();

            // Writing the request to the adapter's send address is only the first half; the reply
            // is collected by the read that the write callback starts.
            if (!this.BaseChannel.BMSWrite(CanBmsChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_SND_DATA, buffer, this.BMSRead_WriteCallbackToStartReading))
            { this.SendErrorCallback("Failed to create send read packet", merger, data); }
        }

        /// <summary>
        /// A failed write of the request still moves on to polling the receive address while budget
        /// remains, because the reply may arrive anyway; when the budget reaches zero the caller
        /// gets an error instead.
        /// </summary>
        private void BMSRead_WriteCallbackToStartReading(object sender, IBMSResponse data)
        {
            if (!data.Success)
            {
                if (--this._readTrys > 0)
                {
                    this.BMSRead_StartReadCanMessage(data);
                }
                else
                {
                    this.SendErrorCallback("read retry count exceeded", this._readMerge, data);
                }
            }
            else { this.BMSRead_StartReadCanMessage(data); }
        }

        private void BMSRead_StartReadCanMessage(IBMSResponse data)
        {
            var debugLog = this.Config.DebugTransactions;

            // Reads a fixed 18 bytes from the adapter's receive address, which is parsed as one
            // FENRETOCanReceivedMessage.
            var isstarted = this.BaseChannel.BMSRead(CanBmsChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_RCV_DATA, 18, this.BMSRead_ReceivedBytes_ReadCanMessage);
            if (isstarted) { return; }

            this.BaseChannel.LogDebug(Source.BMSCommunication, "BMS: Can't read BMS");
            this.SendErrorCallback("failed to start BMSread", this._readMerge, data);
        }

        /// <summary>
        /// Spends one unit of budget. Most retries just poll the receive address again, but the
        /// sixth retry in a row waits on a timer, resets the merger to its first block, forces a
        /// FIFO reset and resends the request. With no budget or no merger left, the caller gets
        /// the error.
        /// </summary>
        private void RetryBMSRead(string error = "bms read retries exceeded limit", IBMSResponse data = null)
        {
            if (--this._readTrys > 0 && this._readMerge.Value != null)
            {
                this.BaseChannel.LogWarning(Source.BMSCommunication, "Retry BMS read: (address: " + (this._readMerge.Value?.Address.ToString("x2") ?? "<< none >>")
                                            + " - devAddress: " + (this._readMerge.Value?.DeviceAddress.ToString("x2") ?? "<< none >>")
                                            + " - data: " + (this._readMerge.Value?.Data.ToAsciiArray(":", "X2") ?? "<< none >>")
                                            + ") (error: " + error
                                            + ")\r\n\tresponse:      " + (data?.ToString() ?? "<< no response >>")
                                            + "\r\n\t retry source: " + error);
                // With MAX_READ_TRYS_BEFORE_RESEND at 5, retries 1 to 5 re-poll and retry 6
                // resends; the counter then starts again from zero.
                if (++this._readTrysResend > MAX_READ_TRYS_BEFORE_RESEND)
                {
                    this._readTrysResend = 0;
                    this.BaseChannel.StartJalmetecTimer(50, ctxt =>
                                                	  {
                                                 		this._readMerge.Value?.Reset();
                                                 		// at times we need to send a reset fifo to force the packet to go through
                                                 		if (!this.SendResetFIFO(true, true))
                                                		{ this.SendErrorCallback("failed to reset fifo on retry read", this._readMerge, data); }
                                                	}, $"BMS Read retry delay");
                }
                else { this.BMSRead_StartReadCanMessage(data); }
                return;
            }

            this.SendErrorCallback(error, this._readMerge, data);
        }

        /// <summary>
        /// Checks an adapter reply in order: transport success, complete data, valid PEC, non-empty
        /// CAN payload and no NACK marker. Any failed check goes to RetryBMSRead; a good reply is
        /// fed to the merger.
        /// </summary>
        private void BMSRead_ReceivedBytes_ReadCanMessage(object sender, IBMSResponse data)
        {
            if (!data.Success)
            {
                this.RetryBMSRead("BMS data not yet received by the cable adapter", data);
                return;
            }

            // The cast assumes the base channel returns ISBSResponse for its reads; this line lies
            // outside the try block, so a failed cast is not turned into an error callback.
            var sbsresp = (ISBSResponse)data;
            if (!sbsresp.DataComplete)
            {
                this.RetryBMSRead($"data incomplete - {data}", data);
                return;
            }

            if (!sbsresp.ValidPEC)
            {
                this.RetryBMSRead($"bms read invalid CRC - {data}", data);
                return;
            }

            try
            {
                var recvDataHolder = new FENRETOCanReceivedMessage(sbsresp.Data);
                this._lastReceivedMessage.Set(recvDataHolder);
                // A zero data length means the adapter has not yet received the CAN reply, so the
                // receive address is polled again.
                if (recvDataHolder.DataLength == 0)
                {
                    if (recvDataHolder.CompleateData.Any(b => b > 0))
                    {
                        var debugLog = this.Config.DebugTransactions;
                    }
                    
                    // Is the length of the packet, should be at least one byte, never 0
                    this.RetryBMSRead("write CAN message not received", data);
                    return;
                }
                // A read index of 0xFF marks a NACK of the request; the merger is reset so that
                // any later resend starts again from its first block.
                if (recvDataHolder.BMS_DataReadIndex == 0xFF)
                {
                    var testInt = this._readMerge.Value.ReadIndex;
                    this._readMerge.Value?.Reset(); 
                    this.RetryBMSRead($"read packet NACK'ed {testInt}", data); 
                    return;
                }

                if (this._readMerge.Value == null) // if this is being executed on a retry and we weren't able to reset... it's possible that we won't be able to proceed
                {
                    var debugLog = this.Config.DebugTransactions;
                    this.SendErrorCallback("no read merger available", this._readMerge, data);
                    return;
                }

                // Recv data is from the device's perspective... I shouldn't need to parse register because I know what it should be from the transaction merger
                if (this._readMerge.Value.ProcessPacket(recvDataHolder))
                {
                    // Reset clears the merger slot and its returned value builds the final
                    // response, so a late reply finds no merger.
                    var response = new CANBMSResponse(this._readMerge.Reset(), this.Config, true);
                    this.SendCallback(response);
                }
                else
                {
                    this._readTrysResend = 0;
                    this.CreateSendReadPacket(this._readMerge, data);
                }
            }
            catch (Exception ex)
            { this.SendErrorCallback("exception: " + ex.GetType().Name + " - " + ex.Message, this._readMerge, data); }
        }

        /// <summary>
        /// Writes the register's raw value to its own address.
        /// </summary>
        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            return this.BMSWrite(config, reg.Register, reg.RawWriteValue, callback);
        }

        public bool BMSWrite(BMSChannelConfiguration config, byte address, byte[] data, Action<object, IBMSResponse> callback)
        {
            this._callback.Set(callback);
            this.Config = config ?? this.Config ?? CanBmsChannelReadConfig;
            // The payload is framed before splitting, so the splitter's blocks carry the framed
            // bytes, not the caller's raw data.
            data = this.FrameTransmitData(BMSAction.Write, address, data);
            this._lastSendMessage.Reset();
            this._lastReceivedMessage.Reset();
            this._writeSplitter.Set(new BMSBufferSplitter(this.Config.Address, address, data));
            // Like the read path, the budget is 10 per block; the resend counter is not used on
            // the write path.
            this._readTrys =  MAX_READ_TRYS_BLOCK_MULTIPLIER*(uint) this._writeSplitter.Value.TotalWriteBlocks;
            return this.SendResetFIFO(false, this._firstCommunication.Reset());
        }

        /// <summary>
        /// Null data counts as success, which covers the path that skips the reset. A failed reset
        /// is issued again with this same handler without using the budget, so it repeats until one
        /// succeeds or the command can't be sent.
        /// </summary>
        private void BMSWrite_FifoResetFinished(object sender, IBMSResponse data) {
            if (data?.Success??true)
            { this.DoBmsWrite(data); }
            else
            {
                if (!this.DoResetFifo(this.BMSWrite_FifoResetFinished))
                { this.SendErrorCallback("BMSWrite_FifoResetFinished", this._writeSplitter, data); }
            }
        }

        private void DoBmsWrite(IBMSResponse data)
        {
            // CreateNextWritePacket advances the splitter's WriteIndex; the echo check below
            // depends on that.
            var pkt = this._writeSplitter.Value.CreateNextWritePacket(out bool lastpacket);
            this._lastSendMessage.Set(pkt);
            var buffer = pkt.GetDataBuffer();

            if (!this.BaseChannel.BMSWrite(CanBmsChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_SND_DATA, buffer, this.BMSWrite_WriteCallbackToStartReading))
            { this.SendErrorCallback("failed to start BMS write action", this._writeSplitter, data); }
        }

        /// <summary>
        /// Any failure to write a packet goes through RetryBMSWrite, which restarts the whole write
        /// and does not resend just that packet.
        /// </summary>
        private void BMSWrite_WriteCallbackToStartReading(object sender, IBMSResponse data)
        {
            if (data.Success) { this.BMSWrite_StartReadCanMessage(data); }
            else
            {
                this.RetryBMSWrite("BMSWrite_WriteCallbackToStartReading");
            }
        }

        private void BMSWrite_StartReadCanMessage(IBMSResponse data)
        {
            var isstarted = this.BaseChannel.BMSRead(CanBmsChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_RCV_DATA, 18, this.BMSWrite_ReceivedBytes_ReadCanMessage);

            if (isstarted) { return; }

            this.BaseChannel.LogDebug(Source.BMSCommunication, "BMS: Can't read BMS");
            this.SendErrorCallback("bms read StartReadCanMessage failed", this._writeSplitter, data);
        }

        /// <summary>
        /// Each write retry spends one unit of budget. After a timer delay of 50 it resets the
        /// splitter to its first block and forces a FIFO reset, so every packet is sent again. With
        /// no budget or no splitter left, the caller gets the error at once.
        /// </summary>
        private void RetryBMSWrite(string error = "bms read retreis exceeded limit", IBMSResponse data = null)
        {
            if (--this._readTrys > 0 && this._writeSplitter.Value != null)
            {
                this.BaseChannel.LogWarning(Source.BMSCommunication, "Retry BMS write: (address: " + (this._writeSplitter.Value?.Address.ToString("x2") ?? "<< none >>")
                                            + " - devAddress: " + (this._writeSplitter.Value?.DeviceAddress.ToString("x2") ?? "<< none >>")
                                            + " - data: " + (this._writeSplitter.Value?.Data.ToAsciiArray(":", "X2") ?? "<< none >>")
                                            + ")\r\n\t response:     " + (data?.ToString() ?? "<< no response >>")
                                            + "\r\n\t retry source: " + error);
                this.BaseChannel.StartJalmetecTimer(50, ctxt =>
                                                   {
                                                       this._writeSplitter.Value?.Reset();
                                                       if (!this.SendResetFIFO(false, true))
                                                       { this.SendErrorCallback("failed to restart the BMS write transaction", this._writeSplitter, data); }
                                                   }, $"BMS Write retry delay");
            }
            else { this.SendErrorCallback(error, this._writeSplitter, data); }
        }

        /// <summary>
        /// Each packet sent is confirmed by reading the adapter's reply and matching its index to
        /// the packet just sent. Only then is the next packet written or the final response built.
        /// </summary>
        private void BMSWrite_ReceivedBytes_ReadCanMessage(object sender, IBMSResponse data)
        {
            var debugLog = this.Config.DebugTransactions;
            if (!data.Success)
            {
                this.RetryBMSWrite($"BMSWrite_ReceivedBytes_ReadCanMessage: invalid response - {data}", data);
                return;
            }

            var sbsresp = (ISBSResponse)data;
            if (!sbsresp.ValidPEC)
            {
                this.RetryBMSWrite($"bms write CRC invalid - {data}", data);
                return;
            }

            try
            {
                var recvDataHolder = new FENRETOCanReceivedMessage(sbsresp.Data);
                this._lastReceivedMessage.Set(recvDataHolder);
                // An empty CAN payload means no confirmation yet, and it costs budget like any
                // other retry.
                if (recvDataHolder.DataLength == 0) // Is the length of the packet, should be at least one byte, never 0
                {
                    this.RetryBMSWrite("CAN message not received", data);
                    return;
                }

                // The expected echo is WriteIndex minus one. For example, with WriteIndex 3 the
                // reply must carry index 2; 0 or 1 is an older reply and the adapter is read
                // again, while 4 or more fails the write.
                var expectedBlock = this._writeSplitter.Value.WriteIndex - 1;
                if (recvDataHolder.BMS_DataReadIndex < expectedBlock)
                {
                    this.BaseChannel.LogWarning(Source.BMSCommunication, $"double data received in writer response parser (recv: {recvDataHolder.BMS_DataReadIndex} - expected: {expectedBlock})");
                    // Re-reading a stale echo does not spend budget.
                    this.BMSWrite_StartReadCanMessage(data); //wait and read again until we get what we're expecting
                    return;
                }
                if (recvDataHolder.BMS_DataReadIndex != this._writeSplitter.Value.WriteIndex - 1)
                {
                    this.SendErrorCallback($"register != address (recv: {recvDataHolder.BMS_DataReadIndex} - expected: {this._writeSplitter.Value.WriteIndex - 1} - \r\nlastSend: {this._lastSendMessage.Value?.ToString() ?? "<< none >>"}\r\nlastRecv: {this._lastReceivedMessage.Value?.ToString() ?? "<< none >>"})", this._writeSplitter, data);
                    return;
                }

                // LastPacketGenerated is true once the splitter has handed out its final block, so
                // a matching echo here completes the write.
                if (this._writeSplitter.Value.LastPacketGenerated)
                {
                    // Reset clears the splitter slot and its returned value builds the response;
                    // Success is copied from the reply, which is already known to be successful.
                    var response = new CANWriteBMSResponse(this._writeSplitter.Reset(), this.Config) {Success = data.Success};
                    this.SendCallback(response);
                    return;
                }

                // send next packet
                var pkt = this._writeSplitter.Value.CreateNextWritePacket(out bool lastpacket);
                this._lastSendMessage.Set(pkt);

                var buffer = pkt.GetDataBuffer();

                if (!this.BaseChannel.BMSWrite(CanBmsChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_SND_DATA, buffer, this.BMSWrite_WriteCallbackToStartReading))
                { this.SendErrorCallback("failed to start BMSWrite()", this._writeSplitter, data); }
            }
            catch (Exception ex)
            { this.SendErrorCallback("exception bms write: " + ex.GetType().Name + " - " + ex.Message, this._writeSplitter, data); }
        }

        public bool BMSWriteRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            return this.BMSWriteRead(config, reg.Register, reg.RawWriteValue, reg.Length, callback);
        }

        /// <summary>
        /// Combined write-then-read is rejected on this channel by throwing NotSupportedException;
        /// callers must issue BMSWrite and BMSRead separately.
        /// </summary>
        public bool BMSWriteRead(BMSChannelConfiguration config, byte address, byte[] writedata, byte readlength, Action<object, IBMSResponse> callback)
        {
            throw new NotSupportedException("The command WriteRead is not supported by the CAN channel wrapper");
        }

        public void Debug(Source source, string format, params object[] args) { this.BaseChannel.Debug(source, format, args); }

        public void Error(Source source, string format, params object[] args) { this.BaseChannel.Error(source, format, args); }

        public void Info(Source source, string format, params object[] args) { this.BaseChannel.Info(source, format, args); }

        public void LogException(Source source, Exception exception) { this.BaseChannel.LogException(source, exception); }

        public void LogException(Source source, Exception exception, string message) { this.BaseChannel.LogException(source, exception, message); }

        public void LogException(Source source, Exception exception, string message, Level level) { this.BaseChannel.LogException(source, exception, message, level); }
        public void Warning(Source source, string format, params object[] args) { this.BaseChannel.Warning(source, format, args); }
        #endregion

        #region helpers

        /// <summary>
        /// Every result, success or failure, passes through FrameResponse before it reaches the
        /// stored caller callback.
        /// </summary>
        private void SendCallback(IBMSResponse callbackdata) { this._callback.InvokeAndClear(this, this.FrameResponse(callbackdata)); }


        /// <summary>
        /// Builds a failed CANBMSResponse, taking the action, failure code and channel from the
        /// adapter reply when there is one. Without a reply it falls back to the action derived
        /// from the transaction type, InvalidArgument and Channel.None.
        /// </summary>
        private void SendErrorCallback(string source, BMSBufferAction action, IBMSResponse resp)
        {
            this.BaseChannel.LogWarning(Source.BMSCommunication, $"FENRETO:CanRegisterReaderChannel - Sending error callback: (source: {source})");

            // Only a merger counts as a read, so a null or splitter action is reported as a write.
            var actionType = action is BMSBufferMerger ? BMSAction.Read : BMSAction.Write;
            var response = new CANBMSResponse { Register = action?.Address??0, Action = resp?.Action ?? actionType, FailureCode = resp?.FailureCode ?? FailureCode.InvalidArgument, Channel = resp?.Channel ?? Channel.None, Success = false};

            this.SendCallback(response);
        }

        #endregion
        public IDevice Parent => this.BaseChannel?.Parent;
        public Channel ID => this.BaseChannel?.ID ?? Channel.None;
        public string Name => $"Cable ({this.ChannelString})";
        /// <summary>
        /// Shows the first four bytes of the cable's DeviceID as hex with no separator; it reads
        /// LastCableInfo without null checks, so cable info must have been loaded first.
        /// </summary>
        public string FullName => $"Cable ({Utils.ToAsciiArray(this._parent.LastCableInfo.FirmwareInformation.DeviceID.Take(4), "", "X2")}: {this.ChannelString})";
        public string ChannelString => this.BaseChannel?.ChannelString;
        /// <summary>
        /// Timers and threads are started on the base channel; the retry paths above use them for
        /// their delayed restarts.
        /// </summary>
        public JalmetecTimer StartJalmetecTimer(int dueTime, System.Threading.TimerCallback callback, string name) { return this.BaseChannel.StartJalmetecTimer(dueTime, callback, name); }
        public JalmetecTimer StartJalmetecTimer(int dueTime, int period, System.Threading.TimerCallback callback, string name) { return this.BaseChannel.StartJalmetecTimer(dueTime, period, callback, name); }
        public JalmetecThread StartJalmetecThread(Action<JalmetecThread> run, string name) { return this.BaseChannel.StartJalmetecThread(run, name); }
    }
}
