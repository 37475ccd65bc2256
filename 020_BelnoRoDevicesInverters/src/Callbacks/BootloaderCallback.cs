/*
 * Wraps a handler taking a sender and a boot-loader response so it can be stored and called as a
 * general ICallback. TryCreate takes a handler for any response type and reports through its
 * result whether it could be used as a boot-loader handler. Invoke checks that a non-null response
 * is a boot-loader response before passing it to the handler.
 */
using System;
using BelnoRo.Core.Devices;

using static BelnoRo.Core.Utils;

namespace BelnoRo.Devices.Inverters.Callbacks
{
    /// <inheritdoc />
    internal class BootloaderCallback : ICallback
    {
        private event Action<object, IDischargerBootloader> Callback;
        
        public BootloaderCallback(Action<object, IDischargerBootloader> callback, out bool valid)
        {
            Callback = callback;
            // The flag is false when the handler is null, which is also what TryCreate returns
            // when its cast fails.
            valid = callback != null;
        }

        /// <inheritdoc />
        public void Invoke(object obj, InverterResponse arg)
        {
            // A null response is not rejected: it reaches the handler as null.
            if (arg != null && arg.IsBootloaderResponse == false)
                throw new InverterCommunicationException(Format("Expected a boot-loader response but received a response of type: {0}", arg.GetType().Name));
            
            // The handler gets null when the response does not implement IDischargerBootloader,
            // even though it passed the flag check above.
            Callback?.Invoke(obj, arg as IDischargerBootloader);
        }

        /// <summary>
        /// Return a readable string of the content of this response.
        /// </summary>
        /// <returns>The set hex number as string.</returns>
        public override string ToString()
        {
            // Gives the handler's method name, or fixed text when no handler was stored.
            return Callback?.Method.Name ?? "BootloaderCallback: No callback provided";
        }

        public static bool TryCreate<T>(Action<object, T> cb, out ICallback cbout) where T : IDischargerResponse
        {
            bool ret;

            // When cb cannot be viewed as a handler of IDischargerBootloader, the `as` cast gives
            // null, so the stored callback is empty and the result is false.
            cbout = new BootloaderCallback(cb as Action<object, IDischargerBootloader>, out ret);

            return ret;
        }
    }
}
