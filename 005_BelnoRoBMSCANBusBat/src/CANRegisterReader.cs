/*
 * Performs a single read of 18 bytes from BMS register 0x10 on the battery channel and hands the
 * length-prefixed payload to OnReadData, with no request write and no retry.
 * ReadNextCanMessageRegister starts the read and ReceivedBytes_ReadCanMessage handles the reply. A
 * failure to start, a failed response status, a bad checksum or a too-short reply each go to
 * OnReadError. The channel property must be set before reading.
 */
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.CableUnlocker.Interface;
using System.Linq;

namespace BelnoRo.BMS.CANBus_Bat
{
    using BelnoRo.Core.Logging;

    internal class CANRegisterReader
    {
        bool _debugEnabled = false;

        const uint MAX_READ_TRYS = 1000;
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
        public event ReadData OnReadData;
        public event ReadError OnReadTimeOut;

        public delegate void ReadData(IBMSResponse resp, byte[] data);
        public delegate void ReadError(IBMSResponse resp);

        private void DebugLogging(string format, params object[] args)
        {
            _channel.LogDebug(Source.Global, format, args);
        }

        readonly CANBus_Battery _parent;

        internal CANRegisterReader(CANBus_Battery parent)
        {
            _parent = parent;
        }


        /// <summary>
        /// Returns whether the read was started; false also raises OnReadError with null, so
        /// handlers must accept a null response.
        /// </summary>
        public bool ReadNextCanMessageRegister()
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


        /// <summary>
        /// Reports only a failed write; a successful one triggers nothing further.
        /// </summary>
        void IgnoredWriteCallback(object sender, IBMSResponse data)
        {
            if (!data.Success)
            {
                if (OnReadError != null)
                {
                    OnReadError(data);
                }
                return;
            }

        }

        /// <summary>
        /// Success is tested first and the test short-circuits, so the checksum is validated only
        /// on a successful response.
        /// </summary>
        private void ReceivedBytes_ReadCanMessage(object sender, IBMSResponse data)
        {

            // Empfangene Daten überprüfen 
            // Checksumme ungültig !
            if (!data.Success || !CRCBufferCalculator.ValidateChecksum(data))
            {
                if (OnReadError != null)
                {
                    OnReadError(data);
                }
                return;
            }

            // Requires at least a length byte and one payload byte. For example, Data = {3, a, b,
            // c, ...} yields {a, b, c}, and a length beyond the available data is clipped by Take.
            if ((data.Data.Count() >= 2))
            {
                int received_data_length = data.Data[0];
                byte[] extracted_data = data.Data.Skip(1).Take(received_data_length).ToArray();


                // Fertig
                if (OnReadData != null)
                    OnReadData(data, extracted_data);
            }
            else
            {
                if (OnReadError != null)
                    OnReadError(data);
                return;
            }

        }
    }
}
