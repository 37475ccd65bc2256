/*
 * Checks a BootloadDevice against a supported list. It throws ArgumentException when the device is
 * absent and otherwise returns it unchanged, so the call can be chained.
 */
using System;
using System.Linq;

namespace BelnoRo.Core.Plugins
{
    public static class BootloadDeviceExtensions
    {
        public static BootloadDevice Validated(this BootloadDevice device, BootloadDevice[] supported)
        {
            if (!supported.Contains(device))
            {
                throw new ArgumentException("device");
            }
            return device;
        }
    }
}
