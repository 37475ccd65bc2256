/*
 * Decodes an SBS reply on top of a base response. For reads it strips the count byte of block
 * replies and rebuilds the bus bytes through the configured framer. It then checks that the
 * declared number of bytes arrived. Under SbsWithPec it computes the CRC-8 over the rebuilt bus
 * bytes, for comparison with the received PEC byte.
 */
using System;
using System.Linq;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Logging;
using DalteVo.Firmware.LibUSB;

namespace BelnoRo.Core.Devices.Channels.BMS
{
	public class SBSResponse : ISBSResponse
	{
	    private static readonly ChecksumCRC8 CRC = new ChecksumCRC8(ChecksumCRC8.PolynominalStandard);
	    private readonly IBMSResponse _baseResponse;

		internal SBSResponse(IBMSResponse response, BMSChannelConfiguration config)
		{
		    Data = response.Data;
		    BusData = response.BusData;
			_baseResponse = response;

			// A failed response keeps the base Data and BusData, with DataComplete false and both
			// checksums 0.
			if (!response.Success)
			{
				return;
			}

		    var length = response.Data.Length;

			if (response.Action == BMSAction.Read)
		    {
		        Data = extractData(config, response.Data, ref length, out var busData);
		        BusData = config.Framer.BusData(Action, Register, busData, busData.Length);

		        // length now holds the count the reply declared, so a block that arrived short
		        // leaves DataComplete false.
		        DataComplete = Success && Data.Length == length;
		    }
            else if (response.Action == BMSAction.Write)
            {
                DataComplete = Success;
            }

            if (ChannelConfiguration.SoftwareExtension != BMSExtensionMode.SbsWithPec 
                || response.Action != BMSAction.Read 
                || !DataComplete)
				return;

		    // E.g. a word read with PEC has BusData of address, register, address|1, two data
		    // bytes and the PEC. The CRC covers all but that last byte.
		    var pecPosition = BusData.Length - 1;
		    var checksumData = BusData.Take(pecPosition).ToArray();
		    CalculatedChecksum = CRC.CalculateStd(checksumData);

		    var success = pecPosition < BusData.Length;
		    ReceivedChecksum = success ? BusData[pecPosition] : (byte) ~ReceivedChecksum;
		}

        // Check for SBS responses
		private byte[] extractData(BMSChannelConfiguration config, byte[] data, ref int blockLength, out byte[] busData)
		{
		    busData = new byte[0];

            if (data == null || data.Length < 2)
				return new byte[0];

			if (config.SoftwareExtension == BMSExtensionMode.SbsWithPec)
				blockLength--;

			// word
			if (blockLength == 2)
			{
				busData = data;
				return data.Take(2).ToArray();
			}

			var headerLength = 1;
			if (config.SoftwareExtension == BMSExtensionMode.SbsWithPec)
				headerLength++;

			// block
			blockLength = data[0];
            // With PEC the extra header byte makes busData keep the count byte, the block and the
            // trailing PEC.
            busData = data.Take(blockLength + headerLength).ToArray();
            return data.Skip(1).Take(blockLength).ToArray();
		}

        public BMSAction Action => _baseResponse.Action;

        public LowLevelInterface.Channel Channel => _baseResponse.Channel;

        public BMSChannelConfiguration ChannelConfiguration => _baseResponse.ChannelConfiguration;

		public int Register => _baseResponse.Register;

		public bool Success => _baseResponse.Success;
		public FailureCode FailureCode
		{
			get => _baseResponse.FailureCode;
		    set => _baseResponse.FailureCode = value;
		}

		public byte[] Data { get; }
	    public byte[] BusData { get; }

	    public bool DataComplete { get; }
		public byte ReceivedChecksum { get; }
		public byte CalculatedChecksum { get; }
		public bool ValidPEC => CalculatedChecksum == ReceivedChecksum;
		
		public static SBSResponse CreateSuccess(BMSChannelConfiguration config)
		{
			return new SBSResponse(BMSResponse.CreateSuccess(config), config);
		}

		public static SBSResponse CreateFailure(BMSChannelConfiguration config)
		{
			return new SBSResponse(BMSResponse.CreateFailure(config), config);
		}

		public override string ToString()
		{
			return $"{_baseResponse} - checksum: (0x{ReceivedChecksum:X2} == 0x{CalculatedChecksum:X2} = {(ValidPEC ? "OK" : "ERROR")})";
		}
	}
}
