using System;

namespace BelnoRo.Core.USB
{
    /// <summary>
    /// One input report read from a HID device.
    /// </summary>
    public class DataRecievedEventArgs : EventArgs
    {
        public DataRecievedEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
