/*
 * Rebuilds the I2C byte sequence of a transfer from the configured address, the register and the
 * data.
 */
using System.Linq;

namespace BelnoRo.Core.Devices.Channels.BMS.Framers
{
    public class I2CFramer : DefaultFramer
    {
        public I2CFramer(BMSChannelConfiguration config)
            : base(config)
        {
        }

        public override byte[] BusData(Communication.BMSAction action, int register, byte[] data, byte[] usartSendData, int length)
        {
            if (data == null)
                data = new byte[0];

            // Data is cut to length first, and null counts as empty. E.g. Address 0x10 reading
            // register 0x09 gives 0x20, 0x09, 0x21, then the data. The register keeps only its low
            // byte.
            data = data.Take(length).ToArray();
            switch (action)
            {
                case Communication.BMSAction.Read:
                    return new[] { Config.BusAddress, (byte)register, (byte)(Config.BusAddress | 1) }.Concat(data).ToArray();
                case Communication.BMSAction.Write:
                    return new[] { Config.BusAddress, (byte)register }.Concat(data).ToArray();
                case Communication.BMSAction.WriteRead:
                    return usartSendData.Concat(data).ToArray();
                default:
                    throw new System.NotSupportedException("This BMS Action is not implemented");
            }
        }
    }
}
