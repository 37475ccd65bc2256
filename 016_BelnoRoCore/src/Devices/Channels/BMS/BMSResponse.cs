/*
 * Carries one device reply for a BMSTransaction: the payload, a failure code, and the bytes on the
 * bus as rebuilt by I2CFramer. A zero length means no payload, and the first byte of the given
 * data then becomes the failure code.
 */
using System;
using System.Linq;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Logging;
using DalteVo.Firmware.LibUSB;

namespace BelnoRo.Core.Devices.Channels.BMS
{
	public class BMSResponse : EventArgs, IBMSResponse
	{
		private readonly BMSTransaction _transaction;
		private readonly BMSCommunication _channel;

        /// <summary>
        /// Builds a response with no device behind it from a Read of register -1. Success passes
        /// length 1, so Data is that single byte and FailureCode is 0. Failure passes length 0, so
        /// Data is empty and the byte becomes FailureCode.
        /// </summary>
        private BMSResponse(BMSChannelConfiguration config, bool success) :
            this(null, BMSTransaction.CreateRead(LowLevelInterface.Channel.None, config, -1, 1, null), new byte[] { 0xFE }, success ? 1 : 0) { }

        internal BMSResponse(BMSCommunication fromIface, BMSTransaction fromTransaction, byte[] data, int length)
		{
			_channel = fromIface;
			_transaction = fromTransaction;
			Data = length == 0 ? new byte[0] : data;
			FailureCode = (FailureCode) (Data.Length != 0 ? 0: data[0]);

		    var framer = new I2CFramer(fromTransaction.ChannelConfiguration);
		    BusData = framer.BusData(_transaction.Action, Register, Data, Data.Length);
		}

        public BMSAction Action => _transaction.Action;

        public LowLevelInterface.Channel Channel => _transaction.Channel;
		public BMSChannelConfiguration ChannelConfiguration => _transaction.ChannelConfiguration;
		public int Register => _transaction.Register;

		public byte[] Data { get; protected set; }

		/// <summary>
		/// True with any payload, or when the transaction expected no bytes (Length 0), whatever
		/// FailureCode holds.
		/// </summary>
		public bool Success => Data != null && Data.Length != 0 || _transaction.Length == 0;
		public FailureCode FailureCode { get; set; }
	    public byte[] BusData { get; }
	    public ILogger Logger => _channel.Iface;

        public override string ToString()
		{
			return
				$"error: {FailureCode} - address: {ChannelConfiguration.Address:X2} - register: {Register:X2} - length: {Data.Length} - data: {string.Join("", Data.Select(b => b.ToString("x2")))}";
		}

		public static BMSResponse CreateSuccess(BMSChannelConfiguration config)
		{
			return new BMSResponse(config, true);
		}

		public static BMSResponse CreateFailure(BMSChannelConfiguration config)
		{
			return new BMSResponse(config, false);
		}
	}
}
