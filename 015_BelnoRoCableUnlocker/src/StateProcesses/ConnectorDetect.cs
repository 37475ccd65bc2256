using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Runs a chain of asynchronous steps: presence check, firmware read, then one write to the
    /// cable-detect register. Every path ends in exactly one callback invocation.
    /// </summary>
    internal class ConnectorDetect
    {

        #region --- Fields ---
        private readonly DeviceUnlocker _device;
        private readonly IProgressMonitor _progressMonitor;
        private readonly Action<CableUnlockInformation> _callback;
        private readonly bool _disable;
        #endregion

        #region --- Construction ---

        /// <summary>
        /// Only the device unlocker is required; progress monitor and callback may be null and are
        /// then skipped.
        /// </summary>
        internal ConnectorDetect(DeviceUnlocker deviceunlocker, IProgressMonitor progressMonitor, Action<CableUnlockInformation> callback, bool disable)
        {
            if (deviceunlocker == null)
            {
                throw new ArgumentNullException("deviceunlocker");
            }
            _progressMonitor = progressMonitor;
            _device = deviceunlocker;
            _callback = callback;
            _disable = disable;
        }
        #endregion

        #region --- Methods ---

        internal bool Start()
        {
            CheckDevicePresent checkDevicePresent = new CheckDevicePresent(_device, ReceivedDeviceRegisterSet);
            bool started = checkDevicePresent.Start();
            if (started)
            {
                _progressMonitor?.StartStep("checking device");
            }
            return started;
        }

        private void ReceivedDeviceRegisterSet(object sender, DevPresentRegisterSet regSet)
        {
            // A null register set, a missing vendor field or any other vendor ID ends the chain as
            // a failure.
            if (regSet?.VendorID?.Value == 0x088D)
            {
                GetFirmwareVersions fwInfoRequester = new GetFirmwareVersions(_device, ReceivedFirmwareInformation);
                if (fwInfoRequester.Start())
                {
                    _progressMonitor?.StartStep("Retrieving firmware information");
                }
                else
                {
                    Finish(true);
                }
            }
            else
            {
                Finish(true);
            }
        }

        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info)
        {
            _progressMonitor?.FinishedStep();
            // A zero vendor or product ID is treated as an unusable firmware read.
            if ((info != null) && (info.VendorID != 0) && (info.ProductID != 0))
            {

                // The disable flag chooses between the two values written to the cable-detect
                // register.
                ushort unlockValue = _disable ? (ushort)0x1234 : (ushort)0x0000;
                _device.Registers.CableDetect.Write(unlockValue, WriteDataFinished);

                _progressMonitor?.StartStep("unlocking");
            }
            else
            {
                Finish(true);
            }
        }

        private void WriteDataFinished(object sender, ISBSResponse args)
        {
            if (args.Success)
            {
                _progressMonitor?.Done();
                _callback?.Invoke(new CableUnlockInformation(true, _device, args));
            }
            else
            {
                Finish(true);
            }
        }

        /// <summary>
        /// Called with false it does nothing, so only failures report here; the success path
        /// reports from WriteDataFinished.
        /// </summary>
        private void Finish(bool dueToFailure)
        {
            if (!dueToFailure)
            {
                return;
            }
            _progressMonitor?.Done();
            _callback?.Invoke(new CableUnlockInformation(false, _device, BMSResponse.CreateFailure(_device.ChannelConfiguration)));
        }
        #endregion
    }
}
