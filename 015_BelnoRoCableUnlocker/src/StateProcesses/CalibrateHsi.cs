using System;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Polls the HSI status register until it reports stable, waiting 10 ms between reads, for at
    /// most 51 reads.
    /// </summary>
    internal class CalibrateHsi
    {
        #region --- Fields ---

        private readonly DeviceUnlocker _dev;
        private readonly Action<ISBSResponse, HsiStatus> _callback;

        private readonly AtomicInt _trimRetries = new AtomicInt();
        #endregion

        #region --- Construction ---
        internal CalibrateHsi(DeviceUnlocker dev, Action<ISBSResponse, HsiStatus> callback)
        {
            _dev = dev ?? throw new ArgumentNullException(nameof(dev));
            _callback = callback;
        }
        #endregion

        #region --- Methods ---

        internal bool Start()
        {
            // Reset on every start, so a restarted calibration gets the full retry budget again.
            _trimRetries.Set(50);
            return _dev.Registers.HsiStatus.Read(HsiStatusCallback);
        }

        private void HsiStatusCallback(object o, ISBSResponse sbsResponse)
        {
            int trimRetries = _trimRetries.Decrement();
            // Decrement returns the new value, so reads continue while the budget is still zero or
            // above.
            bool retry = trimRetries >= 0;
            // Any failed, invalid or unaddressed response, a stable status or an exhausted budget
            // ends the loop and reports the last response.
            bool triggRetry = sbsResponse.Success &&
                              !_dev.HsiStatus.Stable &&
                              sbsResponse.Register != -1 &&
                              _dev.Registers.HsiStatus.IsValidHsiResponse &&
                              retry;
            if (!triggRetry)
            {
                _callback.Invoke(sbsResponse, _dev.HsiStatus);
                return;
            }

            _dev.StartJalmetecTimer(10, state =>
            {
                _dev.Registers.HsiStatus.Read(HsiStatusCallback);
            }, "HSI trimming delay");
        }
        #endregion
    }
}
