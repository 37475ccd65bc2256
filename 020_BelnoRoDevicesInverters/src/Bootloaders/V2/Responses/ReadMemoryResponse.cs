namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Responses
{
    /// <summary>
    /// The memory bytes as read.
    /// </summary>
    public class ReadMemoryResponse : Response<ReadMemoryResponse>
    {
        public byte[] Data { get; private set; }

        protected override void Load(byte[] data)
        {
            Data = data;
        }
    }
}
