namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Responses
{
    /// <summary>
    /// The product ID of the controller, most significant byte first.
    /// </summary>
    public class GetIDResponse : Response<GetIDResponse>
    {
        public ushort ProductID { get; private set; }

        protected override void Load(byte[] data)
        {
            ProductID = (ushort)(data[0] << 8 | data[1]);
        }
    }
}
