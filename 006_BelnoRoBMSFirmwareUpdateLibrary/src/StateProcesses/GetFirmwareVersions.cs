/*
 * Reads the bootloader register set of a BMS device and reports it as firmware information to a
 * callback. Start resets the communication channel and walks the register set. If the device is in
 * the bootloader, the caller did not ask to update and the firmware allows auto-update, it first
 * commands a jump to the application and reads everything again. The result, or null on failure,
 * goes to the callback with a success or failure ResultInformation.
 */
using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.StateProcesses
{
    internal class GetFirmwareVersions
    {
        private readonly AtomicAction<object,IFirmwareInformation,ResultInformation> _callback = new AtomicAction<object, IFirmwareInformation, ResultInformation>();

        private readonly bool _wantsToUpdate;

        private readonly Bootloader _bootloader;
        private readonly BootloaderRegisterSet _bmsRegisterSet;

        private FirmwareInformation _firmwareInformation;

        internal GetFirmwareVersions(Bootloader bootloader, bool wantsToUpdate, Action<object,IFirmwareInformation,ResultInformation> versionInfo)
        {
            if (bootloader == null)
                throw new ArgumentNullException("bootloader");
            if (versionInfo == null)
                throw new ArgumentNullException("versionInfo");

            _bmsRegisterSet = bootloader.RegisterSet;
            _wantsToUpdate = wantsToUpdate;
            _bootloader = bootloader;
            
            _callback.Set(versionInfo);
        }

        internal bool Start()
        {
            _bootloader.ResetCommChannel();

            var walker = new RegisterWalker(_bootloader, ReceivedRegisterSet);
            return walker.Start(_bmsRegisterSet);
        }

        private void ReceivedRegisterSet(object sender, ISBSResponse args)
        {
            // Built here only to check CanAutoUpdate; SendRegisterSet creates a fresh instance
            // from the same register set.
            _firmwareInformation = new FirmwareInformation(_bmsRegisterSet);

            if (args != null && args.Success && _bmsRegisterSet.BmsState.State == RegisterTypes.BootloaderStateRegister.States.Bootloader
                      && !_wantsToUpdate && _firmwareInformation.CanAutoUpdate)
            {
                _bootloader.ControlRegister.GotoApplication(GoneToApplication);
            }
            else if (args != null && args.Success)
                SendRegisterSet(true);
            else
                SendRegisterSet(false);
        }

        private void GoneToApplication(object sender, ISBSResponse args)
        {
            // After a successful jump, Start runs again, so the registers are re-read while the
            // application is running.
            if (sender != null && args.Success)
                Start();
            else
                SendRegisterSet(false);
        }

        private void SendRegisterSet(bool sendData)
        {
            ResultInformation result = sendData
                ? ResultInformation.FinishedSuccessful("successfully read firmware information")
                : ResultInformation.Failure("failed to read the firmware information");
 
            // On failure null info is passed, which Download treats as a failed download.
            _callback.InvokeAndClear(this, sendData ? new FirmwareInformation(_bmsRegisterSet) : null, result);
        }
    }
}
