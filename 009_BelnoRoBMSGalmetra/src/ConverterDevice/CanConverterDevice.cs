/*
 * Sends CAN frames through a converter on an I2C BMS channel and polls it for received frames.
 * Send and read share one pending callback, so only one operation can be outstanding, and each
 * operation must finish before the next one starts. A read retries failed or empty polls until a
 * frame arrives or the retry limit is exceeded. Every completion clears the callback before
 * invoking it, so it fires at most once.
 */
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logging;
using System;
using System.Linq;

namespace BelnoRo.BMS.Galmetra.ConverterDevice
{
    internal class CanConverterDevice
    {
        private readonly IBMSChannel _deviceChannel;
        private readonly ICableUnlocker _cable;

        internal CanConverterDevice(IBMSChannel DeviceChannel, ICableUnlocker cable)
        {
            _deviceChannel = DeviceChannel;
            _cable = cable;
        }

        internal bool SendResetFIFO(Action<object, IBMSResponse> callback)
        {
            // Unwraps the cable's event args so that callers receive only the inner IBMSResponse.
            return _cable.ResetFifo((sender, args) =>
            {
                callback?.Invoke(sender, args.Response);
            });
        }

        Action<object, IBMSResponse> _active_callback;

        /// <summary>
        /// Send CAN message via converter.
        /// </summary>
        /// <param name="Msg"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool SendCanMessage(CanMessage Msg, Action<object, IBMSResponse> callback)
        {
            // Overwrites any pending callback, because a new send or read replaces whatever was
            // waiting.
            _active_callback = callback;

            var msgBuffer = Msg.GetDataBuffer(); // Sendbuffer from CAN_SND_DATA
            // The buffer sent is the length byte, the frame bytes and a CRC. For example, a 3-byte
            // frame gives an 8-byte msgBuffer and a 10-byte SendBuffer.
            var SendBuffer = CRCBufferCalculator.CreateSendBufferWithCRC(
                              SlaveAddr: I2C_Can_Interface.CMD_ADDRESS,
                              Write: true,
                              cmd: I2C_Can_Interface.I2C_ADDR_CAN_SND_DATA,
                              data: msgBuffer);

            if (!this._deviceChannel.BMSWrite(
                Galmetra.BmsChannelConfiguration,
                I2C_Can_Interface.I2C_ADDR_CAN_SND_DATA,
                SendBuffer,
                _dataSendCallback))
                return false;

            return true;
        }

        /// <summary>
        /// Transmit Callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void _dataSendCallback(object sender, IBMSResponse data)
        {
            // The null check drops completions that arrive after the callback was already
            // consumed.
            if (_active_callback != null)
            {
                Action<object, IBMSResponse> t = _active_callback;
                _active_callback = null;
                // A failed write is reported as a null response, so callers must test for null
                // before reading fields.
                if (!data.Success)
                {
                    t(sender, null);
                }
                else
                {
                    t(sender, data);
                }
            }
        }


        /// <summary>
        /// Failed reads and empty polls both count toward this single limit.
        /// </summary>
        private const uint MAX_READ_TRYS = 3000;
        private uint ReadTrys = 0;
        private const uint MAX_READ_TRYS_BEFORE_RESEND = 5;

        /// <summary>
        /// Request Callback
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool ReadReceivedCanMessage(Action<object, IBMSResponse> callback)
        {
            _active_callback = callback;
            // Each new read starts with a fresh retry count.
            ReadTrys = 0;
            return DoReadCanMessageFromDevice();
        }

        private bool DoReadCanMessageFromDevice()
        {
            // Requests 0x12 bytes from the receive buffer address; the answer arrives in
            // _ReadCanMessage_callback.
            if (!this._deviceChannel.BMSRead(
                Galmetra.BmsChannelConfiguration,
                I2C_Can_Interface.I2C_ADDR_CAN_RCV_DATA,
                0x12,
                _ReadCanMessage_callback))
            {
                this._deviceChannel.LogDebug(Source.CableUnlocker, "BMS: Can't read BMS");
                // If the read can't be started, the caller is told through a null response and the
                // method returns false.
                this.SendErrorCallback();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Request Response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void _ReadCanMessage_callback(object sender, IBMSResponse data)
        {
            if (!data.Success)
            {
                // The pre-increment means the give-up happens on the 3001st consecutive miss. The
                // raw response is then passed on instead of a CANBMSResponse, which CanTp treats
                // as an error.
                if (++ReadTrys > MAX_READ_TRYS)
                {
                    this.SendCallback(data);
                }
                else
                {
                    this.DoReadCanMessageFromDevice();
                }
            }
            else
            {
                // Response should or should NOT contain checksum, depending on operating mode
                // We check for PEC support before validating this query
                if (!CRCBufferCalculator.ValidateChecksum(data))
                {
                    // A checksum mismatch ends the read with a null response and no retry.
                    this.SendErrorCallback();
                    return;
                }

                try
                {
                    // Data from Converter skip first Length byte
                    var length = data.Data[0]; // CAN_RCV_DATALEN value
                    var bytes = data.Data.Skip(1).Take(length).ToArray();

                    // CanReceivedMessage
                    var rcvmsg = new CanReceivedMessage(bytes);

                    // An all-zero ID and length mean no frame was waiting, so the device is polled
                    // again under the same limit.
                    if (rcvmsg.IsEmptyBuffer())
                    {
                        if (++ReadTrys > MAX_READ_TRYS)
                        {
                            this.SendCallback(data);
                        }
                        else
                        {
                            this.DoReadCanMessageFromDevice();
                        }
                    }
                    else
                    {
                        var msg = new CANBMSResponse(rcvmsg, data);
                        this.SendCallback(msg);
                    }
                }
                catch (Exception ex)
                {
                    this.SendErrorCallback();
                }
            }
        }

        private void SendErrorCallback()
        {
            this.SendCallback(null);
        }

        /// <summary>
        /// The callback is cleared before it is invoked, so the callback itself can start a new
        /// send or read without that new operation being wiped.
        /// </summary>
        private void SendCallback(IBMSResponse data)
        {
            if (_active_callback == null)
                return;

            Action<object, IBMSResponse> t = _active_callback;
            _active_callback = null;
            t(this, data);
        }

    }
}
