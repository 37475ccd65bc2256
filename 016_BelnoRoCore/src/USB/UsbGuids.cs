using System;

namespace BelnoRo.Core.USB
{
    /// <summary>
    /// The device interface classes that drivers register their devices under.
    /// </summary>
    public static class UsbGuids
    {
        public static readonly Guid HIDGuid = NativeMethods.HIDGuid;
        public static readonly Guid STDFUGuid = NativeMethods.STDFUGuid;
    }
}
