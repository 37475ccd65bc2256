/*
 * Reads one register from a device behind a CAN interface using the channel's BMSWrite and BMSRead
 * calls, as a chain of asynchronous callbacks. ReadCanRegister writes the request and queues a
 * status read. The status callback sends a start command, polls status again, then reads a length
 * byte, and finally reads the data bytes. Each reply's CRC is checked, and any failure raises
 * OnReadError. A successful read raises OnReadData with the payload minus its last two bytes. The
 * channel must be set before any call, because every step goes through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;

namespace BelnoRo.BMS.CAN_Bat
{
	class CANRegisterReader
	{
		public enum CanReadMode
		{
			CanReadExpress,
			CanReadSegmented
		}

		public delegate void ReadData(IBMSResponse resp,byte[] data);
		public delegate void ReadError(IBMSResponse resp);

		public event ReadError OnReadError;
		public event ReadData OnReadData;

		private bool _debugEnabled = false;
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

		enum ReadState
		{
			ReadRegisters,
			ReadRegistersWait,
			ReadRegistersReadData
		}

		
		IBMSChannel _channel;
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

		void DebugLogging(string format, params object[] args)
		{
			_channel.LogDebug(Source.BMSCommunication, format, args);
		}

		/// <summary>
		/// The request holds the slave id and the register, each low byte first, then the subindex
		/// and a zero byte. For example, slave 0x0102, register 0x2000 and subindex 1 give 02 01 00
		/// 20 01 00. It returns true when the write and first status read were accepted; anything
		/// that fails later is reported only through OnReadError.
		/// </summary>
		public bool ReadCanRegister(int iSlaveId, UInt16 registerNr, byte subindex,CanReadMode mode)
		{
		   List<byte> sendBuffer = new List<byte>();
		   sendBuffer.Add((byte)(iSlaveId & 0xFF));
		   sendBuffer.Add((byte)((iSlaveId >> 8) & 0xFF));
		   sendBuffer.Add((byte)(registerNr & 0xFF));
		   sendBuffer.Add((byte)((registerNr >> 8) & 0xFF));
		   sendBuffer.Add((byte)subindex);
		   sendBuffer.Add((byte)0);
		   DebugLogging("Write data to device {0}", sendBuffer.Count());
		   byte[] buffer = CRCBufferCalculator.CreateSendBufferWithCRC(I2C_Can_Interface.I2C_ADDR_CAN_ADDR, sendBuffer.ToArray());
		   if (!_channel.BMSWrite(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_ADDR, buffer, IgnoredWriteCallback))
			  return false;

		   // The mode only chooses which status callback runs next. Any value other than
		   // CanReadExpress takes the segmented path.
		   switch (mode)
           {
			   case CanReadMode.CanReadExpress:
					if( !_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes_StartReadExpr))
					{
						DebugLogging("BMS: Can't read BMS");
						OnReadError?.Invoke(null);
						return false;
					}
					break;

			   default:
					if (!_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes_StartReadSegmented))
					{
						DebugLogging("BMS: Can't read BMS");
						OnReadError?.Invoke(null);
						return false;
					}
					break;
		   }
			return true;
		}

		/// <summary>
		/// Write completions start no further step; only a failed write is passed to OnReadError.
		/// </summary>
		void IgnoredWriteCallback(object sender, IBMSResponse data)
		{
			if (!data.Success)
				OnReadError?.Invoke(data);
		}


		void ReceivedBytes_StartReadExpr(object sender, IBMSResponse data)
		{
			// A status reply ends the read with an error when its CRC check fails or its first
			// byte is 0x04.
			if (!CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)data.Register, data.Data) || data.Data[0] == 0x04)
			{
				OnReadError?.Invoke(data);
				return;
			}
			// The command byte 0x2 here, against 0x3 in the segmented callback, is the only
			// difference between the two paths. Both continue into
			// ReceivedBytes_StartReadDataLength.
			byte[] buffer = CRCBufferCalculator.CreateSendBufferWithCRC(I2C_Can_Interface.I2C_ADDR_CMD, new byte[] {0x2});
			if (!_channel.BMSWrite(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CMD, buffer, IgnoredWriteCallback))
			{
				OnReadError?.Invoke(data);
				return;
			}
			if (!_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes_StartReadDataLength))
			{
				DebugLogging("BMS: Can't read BMS");
				OnReadError?.Invoke(data);
				return;
			}
		}

		void ReceivedBytes_StartReadSegmented(object sender, IBMSResponse data)
		{
			if (!CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)data.Register, data.Data) || data.Data[0] == 0x04)
			{
				OnReadError?.Invoke(data);
				return;
			}
			byte[] buffer = CRCBufferCalculator.CreateSendBufferWithCRC(I2C_Can_Interface.I2C_ADDR_CMD, new byte[] {0x3});
			if (!_channel.BMSWrite(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CMD, buffer, IgnoredWriteCallback))
			{
				OnReadError?.Invoke(data);
				return;
			}
			if (!_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes_StartReadDataLength))
			{
                DebugLogging("BMS: Can't read BMS");
				OnReadError?.Invoke(data);
				return;
			}
		}

		void ReceivedBytes_StartReadDataLength(object sender, IBMSResponse data)
		{
			// Once the status after the start command passes the same checks, the data-length
			// register is read.
			if (!CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)data.Register, data.Data) || data.Data[0] == 0x04)
			{
				OnReadError?.Invoke(data);
				return;
			}
			if ( !_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_DATALEN, 3, ReceivedBytes_ReadLength))
			{
				DebugLogging("BMS: Can't read BMS");
				OnReadError?.Invoke(data);
			}
		}

		void ReceivedBytes_ReadLength(object sender, IBMSResponse data)
		{
			// Replies for any other register are ignored, so this step acts only on the length
			// read it queued.
			if (data.Register != I2C_Can_Interface.I2C_ADDR_CAN_DATALEN)
				return;
			DebugLogging("ReceivedBytes_ReadLength reg {0} data {1}", data.Register, data.Data.Count());
			if (!CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)data.Register, data.Data))
			{
				OnReadError?.Invoke(data);
				return;
			}
			DebugLogging("Read data length {0}", data.Data[0]);
			// A length from 1 to 254 reads that many bytes plus two; for example, length 8 reads
			// 10 bytes. 0xFF is an error. 0 reads the length again, and the code sets no limit on
			// how many times it repeats.
			if (data.Data[0] > 0 && data.Data[0] < 0xFF)
			{
				byte dataLength = data.Data[0];
				DebugLogging("Read data length  {0}", dataLength);

				if ( !_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_DATA, (byte)(dataLength+2), ReceivedBytes_RegisterData))
				{
					DebugLogging("BMS: Can't read BMS");
					OnReadError?.Invoke(data);
				}
			}
			else if (data.Data[0] == 0xFF)
			{
				OnReadError?.Invoke(data);
				return;
			}
			else
			{
				DebugLogging("retry read data length");

				if ( !_channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_DATALEN, 3, ReceivedBytes_ReadLength))
				{
					DebugLogging("BMS: Can't read BMS");
				}
			}
		}

		void ReceivedBytes_RegisterData(object sender, IBMSResponse response)
		{
			if (response.Register != I2C_Can_Interface.I2C_ADDR_CAN_DATA)
				return;
			// The CRC check runs over the whole reply, but only the bytes before the last two are
			// passed on; a 10-byte reply yields 8 data bytes.
			int dataLen = response.Data.Count()-2;
			var arr = response.Data.Take(dataLen).ToArray();
			DebugLogging("ReceivedBytes_RegisterData reg {0} data {1}", response.Register, arr);
			if (!CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)response.Register, response.Data))
			{
				OnReadError?.Invoke(response);
				return;
			}
			else
			{
				OnReadData?.Invoke(response,arr);
				return;
			}
		}

		
		
	}
}
