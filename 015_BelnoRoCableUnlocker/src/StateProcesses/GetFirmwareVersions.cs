using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Walks the unlock register set and reports the unlocker's firmware information. It retries
    /// once on failure.
    /// </summary>
    internal class GetFirmwareVersions
    {
        private readonly DeviceUnlocker _deviceunlocker;
        private readonly UnlockRegisterSet _unlockRegisterSet;
        /// <summary>
        /// Shared by Start and the retry path. The first call leaves 1 and walks, the second leaves
        /// 0 and walks, and the third leaves -1 and reports without walking.
        /// </summary>
        private int _retrieveTries = 2;

        internal Action<object, IFirmwareInformation> Callback;

        internal GetFirmwareVersions(DeviceUnlocker deviceunlocker, Action<object, IFirmwareInformation> versionInfo)
        {
            if (deviceunlocker == null) throw new ArgumentNullException(nameof(deviceunlocker));
            if (versionInfo == null) throw new ArgumentNullException(nameof(versionInfo));

            _unlockRegisterSet = deviceunlocker.Registers;
            _deviceunlocker = deviceunlocker;
            Callback = versionInfo;
        }

        internal bool Start()
        {
            --_retrieveTries;
            if (_retrieveTries >= 0)
            {
                var walker = new RegisterWalker(_deviceunlocker, ReceivedRegisterSet);

                return walker.Start(_unlockRegisterSet);
            }

            // After two failed walks, the callback is invoked with the current
            // FirmwareInformation, and Start returns false.
            SendRegisterSet(true);
            return false;
        }
        
        private void ReceivedRegisterSet(object sender, ISBSResponse args)
        {
            // && binds tighter than ||, so this reads: success, or (register 112 and the command
            // was rejected).
            if (args.Success || args.Register == 112 && args.FailureCode == FailureCode.Return_CommandRejected)
            {
                SendRegisterSet(true);
                return;
            }

            // Retry. This consumes a try and may end in the exhausted path of Start.
            Start();
        }

        private void SendRegisterSet(bool sendData)
        {
            Callback?.Invoke(this, sendData ? _deviceunlocker.FirmwareInformation : null);
        }
    }
}
