using System;
using System.Linq;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Responses
{
    /// <summary>
    /// The bootloader version followed by the codes of the commands it supports.
    /// </summary>
    public class GetResponse : Response<GetResponse>
    {
        public Version Version { get; private set; }
        public byte[] Commands { get; private set; }

        protected override void Load(byte[] data)
        {
            Version = ToVersion(data[0]);
            Commands = data.Skip(1).ToArray();
        }
    }
}
