/*
 * Lets typed callbacks accept any InverterResponse and check its kind.
 */
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters
{
    internal interface ICallback
    {
        void Invoke(object obj, InverterResponse arg);
    }
}
