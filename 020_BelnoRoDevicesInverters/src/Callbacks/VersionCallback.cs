/*
 * Wraps a caller's version delegate behind ICallback so responses reach it through one non-generic
 * Invoke. TryCreate converts a generic delegate with an as cast and reports whether one resulted.
 * Invoke checks the response kind before forwarding it.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters.Callbacks
{
    internal class VersionCallback : ICallback
    {
        private readonly Action<object, IDischargerVersion> _callback;

        public VersionCallback(Action<object, IDischargerVersion> callback, out bool valid)
        {
            _callback = callback;
            valid = callback != null;
        }

        public void Invoke(object obj, InverterResponse arg)
        {
            // A null response skips the check and reaches the delegate as null; a non-null
            // non-version response throws.
            if (arg != null && !arg.IsVersionResponse)
                throw new InverterCommunicationException(
                    Utils.Format("Expected a version response but received a response of type: {0}",
                        arg.GetType().Name));

            _callback?.Invoke(obj, arg as IDischargerVersion);
        }

        public override string ToString()
        {
            return _callback?.Method.Name ?? "VersionCallback: No callback provided";
        }

        public static bool TryCreate<T>(Action<object, T> cb, out ICallback cbout)
            where T : IDischargerResponse
        {
            bool valid;
            // When the cast yields null, cbout is still assigned but valid and the return value
            // are false.
            cbout = new VersionCallback(cb as Action<object, IDischargerVersion>, out valid);
            return valid;
        }
    }
}
