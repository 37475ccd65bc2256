/*
 * Adapts transfers to SBS word and block framing. Non-word transfers carry a leading count byte,
 * and under SbsWithPec a CRC-8 byte is added. Responses are wrapped in SBSResponse for decoding.
 */
using System.Linq;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;

namespace BelnoRo.Core.Devices.Channels.BMS.Framers
{
    public class SbsFramer : I2CFramer
    {
        internal static readonly ChecksumCRC8 CRC = new ChecksumCRC8(ChecksumCRC8.PolynominalStandard);

        public SbsFramer(BMSChannelConfiguration config)
            : base(config)
        {
        }

        public override int CalculateReadLength(int length)
        {
            // E.g. a 2-byte word read stays 2 and a 4-byte block read becomes 5; with PEC these
            // become 3 and 6.
            length = length == 2 ? length : length + 1; // Command Code + LengthByte
            if ( Config.SoftwareExtension == BMSExtensionMode.SbsWithPec )
            {
                length += 1; // + CRC byte
            }

            return length;
        }

        public override byte[] FrameTransmitData(BMSAction action, int register, byte[] data)
        {
            if (data == null)
                return null;

            if (data.Length != 2)
            {
                data = new[] {(byte) data.Length}.Concat(data).ToArray();
            }

            if (Config.SoftwareExtension == BMSExtensionMode.SbsWithPec)
            {
                // The CRC covers the bytes I2CFramer rebuilds. For a Write, that is the bus
                // address, the register, then the counted data.
                var crcData = BusData(action, register, data, data.Length);
                var crc = CRC.CalculateStd(crcData);
                data = data.Concat(new[] {crc}).ToArray();
            }

            return data;
        }

        public override IBMSResponse FrameResponse(IBMSResponse response)
        {
            return new SBSResponse(response, Config);
        }
    }
}
