/*
 * Wraps a caller's hardware-info delegate behind ICallback so responses reach it through one
 * non-generic Invoke. TryCreate converts a generic delegate with an as cast and reports through
 * valid whether a delegate resulted. Invoke checks the response kind before forwarding it.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters.Callbacks
{
    internal class HardwareInfoCallback : ICallback
    {
        private readonly Action<object, IDischargerHardwareInfo> _callback;

        public HardwareInfoCallback(Action<object, IDischargerHardwareInfo> callback, out bool valid)
        {
            _callback = callback;
            valid = callback != null;
        }

        public void Invoke(object obj, InverterResponse arg)
        {
            // A null response skips this check and reaches the delegate as null; a non-null
            // response of any other kind throws.
            if (arg != null && !arg.IsHardwareInfoResponse)
                throw new InverterCommunicationException(
                    Utils.Format("Expected a hardware response but received a response of type: {0}",
                        arg.GetType().Name));

            _callback?.Invoke(obj, arg as IDischargerHardwareInfo);
        }

        public override string ToString()
        {
            // Returns the delegate's method name, or fixed text when no delegate was given.
            return _callback?.Method.Name ?? "HardwareInfoCallback: No callback provided";
        }

        public static bool TryCreate<T>(Action<object, T> cb, out ICallback cbout)
            where T : IDischargerResponse
        {
            bool valid;
            // The as cast yields null when the delegate cannot convert to the hardware-info type;
            // cbout is still assigned, but valid and the return value are false.
            cbout = new HardwareInfoCallback(cb as Action<object, IDischargerHardwareInfo>, out valid);
            return valid;
        }
    }
}
