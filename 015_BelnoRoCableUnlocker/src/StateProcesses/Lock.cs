using System;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Writes a fixed two-byte value to the state register and reports the response once.
    /// </summary>
    internal class Lock
    {
        #region --- Fields ---
        private readonly DeviceUnlocker _device;

        /// <summary>
        /// InvokeAndClear makes the callback fire at most once even if the write completes more
        /// than once.
        /// </summary>
        private readonly AtomicAction<ISBSResponse> _callback = new AtomicAction<ISBSResponse>();

        #endregion

        #region --- Construction ---
        internal Lock(DeviceUnlocker device, Action<ISBSResponse> callback)
        {
            _device = device;
            _callback.Set(callback);
        }
        #endregion

        #region --- Methods ---

        internal bool Start()
        {
            return _device.Registers.State.Write(new byte[2] { 0x00, 0x7a }, (o, response) =>
            {
                _callback.InvokeAndClear(response);
            });
        }
        #endregion
    }
}
