/*
 * Wraps a caller's status delegate behind ICallback so responses reach it through one non-generic
 * Invoke. TryCreate converts a generic delegate with an as cast and reports whether one resulted.
 * Invoke accepts status and bootloader responses and forwards them.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters.Callbacks
{
    internal class StatusCallback : ICallback
    {
        public StatusCallback(Action<object, IDischargerStatus> callback, out bool valid)
        {
            Callback = callback;
            valid = callback != null;
        }

        private event Action<object, IDischargerStatus> Callback;

        public void Invoke(object obj, InverterResponse arg)
        {
            // Bootloader responses pass as well as status ones; null passes and reaches the
            // delegate as null, and any other kind throws.
            if (arg != null && !arg.IsStatusResponse && !arg.IsBootloaderResponse)
            {
                throw new InverterCommunicationException(
                    Utils.Format("Expected a status response but received a response of type: {0}",
                        arg.GetType().Name));
            }

            // The as cast hands the delegate null when the response does not implement
            // IDischargerStatus.
            Callback?.Invoke(obj, arg as IDischargerStatus);
        }

        public override string ToString()
        {
            return Callback?.Method.Name ?? "StatusCallback: No callback provided";
        }

        public static bool TryCreate<T>(Action<object, T> cb, out ICallback cbout)
            where T : IDischargerResponse
        {
            bool valid;
            // When the cast yields null, cbout is still assigned but valid and the return value
            // are false.
            cbout = new StatusCallback(cb as Action<object, IDischargerStatus>, out valid);
            return valid;
        }
    }
}
