using System;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Responses
{
    /// <summary>
    /// A reply of the serial bootloader, decoded from the bytes its command read.
    /// </summary>
    public abstract class Response<T> where T : Response<T>, new()
    {
        public static T Parse(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var response = new T();
            response.Load(data);
            return response;
        }

        protected abstract void Load(byte[] data);

        /// <summary>
        /// A version byte holds the major number in its high and the minor in its low nibble, so
        /// 0x31 gives 3.1.
        /// </summary>
        protected static Version ToVersion(byte value)
        {
            return new Version(value >> 4, value & 0x0F);
        }
    }
}
