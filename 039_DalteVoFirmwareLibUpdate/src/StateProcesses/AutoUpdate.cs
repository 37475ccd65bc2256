/*
 * Runs an automatic firmware update in two stages: Start reads the device's firmware information
 * through GetFirmwareVersions, and ReceivedFirmwareInformation then either reports a final result
 * or hands the bootloader, the latest firmware and the progress monitor to an Update process. The
 * caller's callback is held in _callback, and each early exit reports through it with
 * InvokeAndClear.
 */
namespace DalteVo.Firmware.LibUpdate.StateProcesses
{
    using System;
    using Atomics;
    using RegisterSets;
    using UI;

    internal class AutoUpdate
    {
        /// <summary>
        /// Passed to Update as the holder itself, not as a bare delegate, so the update stage
        /// reports through this same object.
        /// </summary>
        private readonly AtomicAction<UpdateResult, ResultInformation> _callback = new AtomicAction<UpdateResult, ResultInformation>();

        private readonly Bootloader _bootloader;
        private readonly IProgressMonitor _progressMonitor;

        internal AutoUpdate(Bootloader bootloader, IProgressMonitor progressMonitor, Action<UpdateResult, ResultInformation> callback)
        {
            _progressMonitor = progressMonitor;
            _bootloader = bootloader ?? throw new ArgumentNullException("bootloader");
            _callback.Set(callback ?? throw new ArgumentNullException("callback"));
        }

        internal bool Start()
        {
            // Passing true keeps GetFirmwareVersions from sending a device that sits in its
            // bootloader back to its application before it reports.
            var process = new GetFirmwareVersions(this._bootloader, true, this.ReceivedFirmwareInformation);

            return process.Start();
        }

        private void ReceivedFirmwareInformation(Object sender, IFirmwareInformation info, ResultInformation result)
        {
            // A missing application ends the process by reporting through _callback.
            if (info == null)
            {
                // Prefers the failure the version reader supplied and falls back to this message
                // only when that result is null.
                _callback.InvokeAndClear(UpdateResult.ProgrammingFailure, result ?? ResultInformation.Failure("No application detected, please program the latest firmware into the device"));
                return;
            }

            if (!info.HasUpdate)
            {
                _callback.InvokeAndClear(UpdateResult.Success, ResultInformation.FinishedSuccessful("device is up-to-date"));
                return;
            }

            if (!info.CanAutoUpdate)
            {
                _callback.InvokeAndClear(UpdateResult.ProgrammingFailure, ResultInformation.Failure("device can't be updated automatically"));
                return;
            }

            // The concrete type is needed for LatestFirmware; an info object of any other
            // IFirmwareInformation type would throw InvalidCastException here.
            var firmwareInformation = (FirmwareInformation) info;

            var process = new Update(_bootloader, firmwareInformation.LatestFirmware, _progressMonitor, _callback);

            process.Start();
        }
    }
}
