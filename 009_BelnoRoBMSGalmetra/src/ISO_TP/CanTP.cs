using BelnoRo.BMS.Galmetra.Battery;
using BelnoRo.BMS.Galmetra.ConverterDevice;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.BMS.Galmetra.ISO_TP
{
    /// <summary>
    /// Drives a single object read at a time. Starting a new read replaces the active transfer and
    /// its callback, and the callback fires at most once per read because Reset takes it.
    /// </summary>
    internal class CanTp
    {
        public delegate void DataCallBack(IBMSResponse resp, bool error, ushort activeObjectID, byte[] data);
        private CanConverterDevice _channel;
        private BatteryReadInfo _activeTransfer;
        private readonly AtomicObject<DataCallBack> _active_callback = new AtomicObject<DataCallBack>();
        private ISO_TP_BufferCombine bufferCombine;

        public CanTp(CanConverterDevice channel)
        {
            _channel = channel;
        }

        /// <summary>
        ///  Start an Object read action with Code BB_Read_Multi_Frame_Request or BB_Read_Single_Frame_Request
        /// </summary>
        /// <param name="readType"></param>
        /// <param name="ObjectID"></param>
        /// <param name="ReadLength"></param>
        /// <param name="cb"></param>
        /// <returns></returns>
        public bool StartReadObject(CanTp_MessageType readType, ushort ObjectID, byte ReadLength, DataCallBack cb)
        {
            // The transfer info is stored before the FIFO reset so the reset callback can build
            // the request from it.
            _activeTransfer = new BatteryReadInfo
            {
                readType = readType,
                ObjectID = ObjectID,
                ReadLength = ReadLength
            };
            _active_callback.Set(cb);
            // The request is sent only once the converter FIFO has been reset, so stale received
            // frames are cleared before the reply is read; a reset that can't be sent starts nothing.
            return _channel.SendResetFIFO(CallbackResetFIFO);
        }

        private void CallbackResetFIFO(object arg1, IBMSResponse arg2)
        {
            // 0x400 is the CAN ID used for every host-to-device frame in this class.
            var msg = CanMessageGenerator.CanTP_GenerateReadRequestMessage(0x400, _activeTransfer.ObjectID);
            // Any readType other than these two sends nothing, and the callback is never invoked.
            switch (_activeTransfer.readType)
            {
                case CanTp_MessageType.SingleFrame:
                    this.SendCanMessage(msg, DataSendCallback_single);
                    break;
                case CanTp_MessageType.MultiFrame:
                    this.SendCanMessage(msg, DataSendCallback);
                    break;
            }
        }


        /// <summary>
        /// Send message to Converter which translate messages with ISO-TP to BMS9K Cable
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        internal bool SendCanMessage(CanMessage msg, Action<object, IBMSResponse> callback)
        {
            return _channel.SendCanMessage(msg, callback);
        }

        private void DataSendCallback_single(object arg1, IBMSResponse data)
        {
            if (data != null && data.Success)
            {
                this._channel.ReadReceivedCanMessage(ReadCanMessageCallback);
            }
            else
            {
                this.SendErrorCallback(data);
            }
        }

        /// <summary>
        /// Start an Object read action with Code BB_Read_Multi_Frame_Request or BB_Read_Single_Frame_Request
        /// </summary>
        /// <param name="ObjectID"></param>
        /// <param name="cb"></param>
        /// <returns></returns>
        private bool StartReadMultiFrameObject(ushort objectID, byte readLength, DataCallBack cb)
        {
            _active_callback.Set(cb);

            var msg = CanMessageGenerator.CanTP_GenerateReadRequestMessage(0x400, objectID);
            return SendCanMessage(msg, DataSendCallback);
        }

        private void DataSendCallback(object arg1, IBMSResponse data)
        {
            if (data != null && data.Success)
            {
                this._channel.ReadReceivedCanMessage(ReadCanMessageCallback);
            }
            else
            {
                this.SendErrorCallback(data);
            }
        }

        /// <summary>
        /// A null or non-CAN response, which the converter hands on for a failed read or once it
        /// has polled MAX_READ_TRYS times without a frame, ends the read with the error flag set.
        /// </summary>
        private void ReadCanMessageCallback(object arg1, IBMSResponse data)
        {
            var response = data as CANBMSResponse;
            if (response == null)
                this.SendErrorCallback(data);
            if (response != null)
            {
                CanISOTpMessage decodedmsg = CanISOTpMessage.Decode(response.Msg);
                if (decodedmsg == null)
                {
                    this.SendErrorCallback(data);
                    return;
                }

                if (decodedmsg.MsgType == CanISOTpMessage.MessageType.First)
                {
                    // Buffer, before the flow control lets the next frame in
                    bufferCombine = new ISO_TP_BufferCombine();
                    bufferCombine.DecodeBuffer(decodedmsg);

                    // ReadMultiFrame
                    var msg_fc = CanMessageGenerator.CanTP_GenerateFlowControlMessage(0x400, CanISOTpMessage.FlowControl.Ready, 1, 10);
                    // Sending flow control replaces the converter's pending callback. The next
                    // frame is then read through DataSendCallback once the write completes.
                    this.SendCanMessage(msg_fc, DataSendCallback);
                }
                else if (decodedmsg.MsgType == CanISOTpMessage.MessageType.Consecutive)
                {
                    // A consecutive frame with no preceding first frame ends the read with null
                    // data, and the error flag is left false.
                    if (bufferCombine == null)
                    {
                        // ERROR
                        _active_callback.Reset()?.Invoke(
                            resp: data,
                            error: false,
                            activeObjectID: _activeTransfer.ObjectID,
                            data: null);

                        return;
                    }

                    // ReadMultiFrame
                    var result = bufferCombine.DecodeBuffer(decodedmsg);
                    // When the combiner is not yet full, a new flow control is sent and the next
                    // consecutive frame is read through DataSendCallback.
                    if (result)
                    {
                        _active_callback.Reset()?.Invoke(
                            resp: data,
                            error: false,
                            activeObjectID: _activeTransfer.ObjectID,
                            data: bufferCombine.GetBuffer());
                    }
                    else
                    {
                        var msg_fc = CanMessageGenerator.CanTP_GenerateFlowControlMessage(0x400, CanISOTpMessage.FlowControl.Ready, 1, 10);
                        this.SendCanMessage(msg_fc, DataSendCallback);
                    }
                }

                if (decodedmsg.MsgType == CanISOTpMessage.MessageType.Single)
                {
                    // ReadSingleFrame
                    _active_callback.Reset()?.Invoke(
                        resp: data,
                        error: false,
                        activeObjectID: _activeTransfer.ObjectID,
                        data: decodedmsg.PayloadData);
                }
            }
        }

        /// <summary>
        /// Ends the active read with the error flag set. This is a no-op if the callback has
        /// already fired.
        /// </summary>
        private void SendErrorCallback(IBMSResponse resp)
        {
            _active_callback.Reset()?.Invoke(
                    resp: resp,
                    error: true,
                    activeObjectID: _activeTransfer.ObjectID,
                    data: null);
        }
    }

    /// <summary>
    /// Collects the payload of one multi-frame transfer. A first frame must arrive before any
    /// consecutive frame, or the list is null.
    /// </summary>
    internal class ISO_TP_BufferCombine
    {
        int ireadlength;
        List<byte> ReceivedPacketdata;


        internal bool DecodeBuffer(CanISOTpMessage decodedmsg)
        {
            if (decodedmsg.MsgType == CanISOTpMessage.MessageType.First)
            {
                // ReadMultiFrame
                ireadlength = decodedmsg.ReadLength;
                ReceivedPacketdata = new List<byte>(ireadlength);
                ReceivedPacketdata.AddRange(decodedmsg.PayloadData);
            }
            else if (decodedmsg.MsgType == CanISOTpMessage.MessageType.Consecutive)
            {
                // ReadMultiFrame
                ReceivedPacketdata.AddRange(decodedmsg.PayloadData);

                // Completion allows 2 bytes short of the announced length. Example: length 10
                // completes once 8 bytes are held. Extra bytes from the last frame are kept rather
                // than trimmed.
                if (ReceivedPacketdata.Count >= ireadlength - 2)
                {
                    return true;
                }
            }
            return false;

        }

        internal byte[] GetBuffer()
        {
            return ReceivedPacketdata.ToArray();
        }
    }
}
