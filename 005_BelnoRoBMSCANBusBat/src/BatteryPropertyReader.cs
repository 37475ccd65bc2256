/*
 * Reads one battery property as a chain of asynchronous callbacks. The cable's FIFO is reset
 * first. A parameter request for the stored property ID is then written with a CRC to register
 * 0x20, and once that write succeeds, 18 bytes are read from register 0x10. A reply whose CAN ID
 * is not the parameter response triggers another read until the retry limit, after which
 * OnReadTimeOut fires. The property ID and try counter are shared across the callbacks, so
 * starting a new read while one is running overwrites them, and channel must be set first.
 */
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.CableUnlocker.Interface;
using System.Linq;
using BelnoRo.Core.Devices.Channels.BMS.Framers;




namespace BelnoRo.BMS.CANBus_Bat
{
    using BelnoRo.Core.Logging;

    internal class BatteryPropertyReader
    {
        bool _debugEnabled = false;

        /// <summary>
        /// Limits replies with the wrong CAN ID. The counter is incremented before the comparison,
        /// so the 301st such reply raises OnReadTimeOut after 300 re-reads.
        /// </summary>
        const uint MAX_READ_TRYS = 300;
        uint ReadTrys = 0;
        IBMSChannel _channel;

        enum ReadState
        {
            ReadRegisters,
            ReadRegisters_ReadData,
        }

        public bool debugLogging
        {
            get
            {
                return _debugEnabled;
            }
            set
            {
                _debugEnabled = value;
            }
        }

        public IBMSChannel channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
            }
        }
        public event ReadError OnReadError;
        /// <summary>
        /// Wen die Verarbeitung der Daten nicht wie gewünscht vorgenommen werden kann.
        /// </summary>
        public event ReadError OnReadTimeOut;
        /// <summary>
        /// Wenn der Lesevorgang der Register abgeschlossen ist.
        /// </summary>
        public event ReadData OnReadData;

        public delegate void ReadData(IBMSResponse resp, byte[] data);
        public delegate void ReadError(IBMSResponse resp);

        private void DebugLogging(string format, params object[] args)
        {
            _channel.LogDebug(Source.Global, format, args);
        }
        /// <summary>
        /// The cable is the one the plug-in took from the battery slot at its last reset and may be
        /// null, in which case a read fails on the FIFO reset.
        /// </summary>
        public BatteryPropertyReader(CANBus_Battery bms)
        {
            _bms = bms;
        }

        ushort _propertyID;

        CANBus_Battery _bms;
        ICableUnlocker _cable => _bms.Cable;
        public bool ReadBatteryPropery(ushort PropertyID)
        {
            // The counter restarts so that wrong replies from an earlier read don't count against
            // this one.
            ReadTrys = 0;
            _propertyID = PropertyID;

            // Returns only whether the FIFO reset was started; the value arrives later through
            // OnReadData, or a failure through OnReadError or OnReadTimeOut.
            return SendResetFIFO();
        }

        private bool SendResetFIFO()
        {
            return _cable.ResetFifo(FifoResetFinished);
        }
        /// <summary>
        /// Serves both as the first read after the request write and as each retry; a failed start
        /// raises OnReadError with null because no response exists yet.
        /// </summary>
        private bool StartReadCanMessage()
        {
            // Start reading messages (BMS_CAN_MESSAGE_RECEPTION)
            if (!_channel.BMSRead(
                        ChannelConfigs.Battery,
                        0x10,
                        18,
                        ReceivedBytes_ReadCanMessage))
            {
                _channel.LogDebug(Source.Global, "BMS: Can't read BMS");
                if (OnReadError != null)
                    OnReadError(null);
                return false;
            }

            return true;
        }
        void WriteCallbackToStartReading(object sender, IBMSResponse data)
        {
            if (!data.Success)
            {
                if (OnReadError != null)
                {
                    OnReadError(data);
                }
                return;
            }
            // The result is not checked here because StartReadCanMessage reports its own failure.
            StartReadCanMessage();
        }
        void FifoResetFinished(object sender, CableAdapterEventArgs data)
        {
            // Adapter hat Fehler gemeldet !
            if (!data.Success)
            {
                if (OnReadError != null)
                {
                    OnReadError(data.Response);
                }
                return;
            }

            // The request carries the property ID stored by ReadBatteryPropery, and the CRC buffer
            // is built for the battery bus address and the same register 0x20 passed to the write.
            byte[] byte_data = CanMessages.CreateBMSRequestParameterMessage(_propertyID).GetDataBuffer();
            byte[] buff = CRCBufferCalculator.CreateSendBufferWithCRC(
                ChannelConfigs.Battery.BusAddress, true,
                0x20,
                byte_data);

            if ( channel.BMSWrite(
                        ChannelConfigs.Battery,
                        0x20,
                        buff,
                        WriteCallbackToStartReading) == false)
                if (OnReadError != null)
                {
                    OnReadError(data.Response);
                    return;
                }

        }
        private void ReceivedBytes_ReadCanMessage(object sender, IBMSResponse data)
        {

            // Empfangene Daten überprüfen 
            // Checksumme ungültig !
            if (!CRCBufferCalculator.ValidateChecksum(data))
            {
                if (OnReadError != null)
                {
                    OnReadError(data);
                }
                return;
            }

            try
            {

                // The first byte is the payload length, and Take clips to what is present, so
                // Data[0] = 9 yields bytes 1 to 9: four ID bytes, one length byte and four data
                // bytes.
                int received_data_length = data.Data[0];
                byte[] extracted_data = data.Data.Skip(1).Take(received_data_length).ToArray();

                // A payload that is too short makes this parse throw, and the catch below turns
                // that into OnReadError.
                CanReceivedMessage can_MessageContainer = new CanReceivedMessage(extracted_data);


                // Falsches Paket
                if (can_MessageContainer.CanMessageID != CanMessages.ID_BMS_ParamResponse)
                {
                    if (++ReadTrys > MAX_READ_TRYS)
                    {
                        if (OnReadTimeOut != null)
                            OnReadTimeOut(data);
                        return;
                    }
                    // Reads again without resending the request.
                    StartReadCanMessage();

                    return;
                }

                  // Passes the whole extracted payload, ID and length header included, not just
                  // the parsed MessageData.
                  if (OnReadData != null)
                      OnReadData(data, extracted_data);
            }
            catch (System.Exception)
            {
                if (OnReadError != null)
                    OnReadError(data);
            }
        }

    }
}
