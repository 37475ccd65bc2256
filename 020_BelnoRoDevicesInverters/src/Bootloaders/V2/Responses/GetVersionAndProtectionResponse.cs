using System;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Responses
{
    /// <summary>
    /// The bootloader version and the two option bytes of the readout protection.
    /// </summary>
    public class GetVersionAndProtectionResponse : Response<GetVersionAndProtectionResponse>
    {
        public Version Version { get; private set; }
        public byte[] OptionBytes { get; private set; }

        protected override void Load(byte[] data)
        {
            Version = ToVersion(data[0]);
            OptionBytes = new[] { data[1], data[2] };
        }
    }
}
