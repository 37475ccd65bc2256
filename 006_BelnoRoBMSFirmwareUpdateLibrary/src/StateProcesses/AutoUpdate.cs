/*
 * Runs an automatic firmware update: it asks the bootloader for firmware versions, then uses the
 * returned information to finish as up-to-date, fail, or start an update. The caller's callback is
 * kept in an atomic wrapper and reached through InvokeAndClear on each outcome path. A failed
 * update is restarted through StartUpdate until the retry counter runs out, and every attempt
 * reuses the stored firmware information.
 */
using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Plugins;
namespace BelnoRo.BMS.FirmwareUpdateLibrary.StateProcesses
{
    internal class AutoUpdate
    {
        private readonly Bootloader _bootloader;

        private readonly IProgressMonitor _progressMonitor;
        private readonly AtomicObject<FirmwareInformation> _firmwareInfo = new AtomicObject<FirmwareInformation>();
        /// <summary>
        /// Retry budget for failed updates; UpdateResult decrements it and restarts only while the
        /// returned value stays at or above zero.
        /// </summary>
        private readonly AtomicInt _updateRetries = new AtomicInt(4);

        private readonly AtomicAction<BMSPrepeareResult, ResultInformation> _callback = new AtomicAction<BMSPrepeareResult, ResultInformation>();

        internal AutoUpdate(Bootloader bootloader, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback)
        {
            this._progressMonitor = progressMonitor;
            this._bootloader = bootloader ?? throw new ArgumentNullException(nameof(bootloader));
            this._callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));
        }

        internal bool Start()
        {
            GetFirmwareVersions getFirmwareVersions = new GetFirmwareVersions(this._bootloader, wantsToUpdate: true, ReceivedFirmwareInformation);
            return getFirmwareVersions.Start();
        }

        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            // A missing application is reported through the callback as a failure.
            if (info is null)
            {
                this._callback.InvokeAndClear(BMSPrepeareResult.ProgrammingFailure, ResultInformation.Failure("No application detected, please program the latest firmware into the device"));
                return;
            }
            // The checks run in order, so a device with no update ends successfully before
            // CanAutoUpdate is consulted.
            if (!info.HasUpdate)
            {
                this._callback.InvokeAndClear(BMSPrepeareResult.Success, ResultInformation.FinishedSuccessful("device is up-to-date"));
                return;
            }
            if (!info.CanAutoUpdate)
            {
                this._callback.InvokeAndClear(BMSPrepeareResult.ProgrammingFailure, ResultInformation.Failure("device can't be updated automatically"));
                return;
            }
            this._firmwareInfo.Set((FirmwareInformation)info);
            // The failure passed here is what the callback reports if the Update process refuses
            // to start.
            this.StartUpdate(BMSPrepeareResult.ProgrammingFailure, ResultInformation.Failure("device can't be updated automatically"));
        }

        private void StartUpdate(BMSPrepeareResult result, ResultInformation info)
        {
            // Each attempt builds a new Update from the stored firmware information, so
            // _firmwareInfo must be set before the first call.
            Update updateMethod = new Update(this._bootloader, this._firmwareInfo.Value.GetLatestFirmware, this._progressMonitor, UpdateResult);
            if (!updateMethod.Start())
                this._callback.InvokeAndClear(result, info);
        }

        private void UpdateResult(BMSPrepeareResult result, ResultInformation info)
        {
            // On a retry, the failed result is passed on, so a refused restart reports the last
            // actual failure.
            if (result != BMSPrepeareResult.Success && this._updateRetries.Decrement() >= 0)
            {
                this.StartUpdate(result, info);
                return;
            }
            this._callback?.InvokeAndClear(result, info);
        }
    }
}
