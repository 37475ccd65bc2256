using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Walks the device's register set to check that a battery answers. It makes at most two walks,
    /// then reports through the callback.
    /// </summary>
    internal class CheckDevicePresent
    {
        private readonly DeviceUnlocker _device;
        private readonly DevPresentRegisterSet _bmsRegisterSet;
        /// <summary>
        /// This is decremented before each walk, so a value of 2 allows walks at 1 and 0. The next
        /// Start call finds -1 and reports instead of walking.
        /// </summary>
        private int _retrieveTries = 2;

        internal Action<object, DevPresentRegisterSet> Callback;

        internal CheckDevicePresent(DeviceUnlocker device, Action<object, DevPresentRegisterSet> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            _bmsRegisterSet = device.Registers;
            _device = device;
            Callback = callback;
        }

        internal bool Start()
        {
            // Also reached from ReceivedRegisterSet on a failed walk, so each retry uses up one
            // try.
            --_retrieveTries;
            if (_retrieveTries >= 0)
            {
                var walker = new RegisterWalker(_device, ReceivedRegisterSet);
                return walker.Start(_bmsRegisterSet);
            }

            // When the tries run out, the callback still gets the register set, and Start returns
            // false.
            SendRegisterSet(true);
            return false;
        }

        private void ReceivedRegisterSet(object sender, ISBSResponse args)
        {
            // A rejected command on register 112 counts as a pass, the same as a success.
            var registerTestResult = args.FailureCode == FailureCode.Return_CommandRejected && args.Register == 112;

            if (args.Success || registerTestResult)
            {
                SendRegisterSet(true);
                return;
            }

            Start();
        }

        private void SendRegisterSet(bool sendData)
        {
            Callback?.Invoke(this, sendData ? _bmsRegisterSet : null);
        }
    }
}
