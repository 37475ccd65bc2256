/*
 * Reads the bootloader register set with a RegisterWalker and reports, through _callback, either a
 * FirmwareInformation or null on failure. Before reporting, it may first send the device to its
 * application and restart the read. That happens when four conditions hold: the device sits in its
 * bootloader, the caller is not updating, the bootloader must return to the application, and the
 * firmware can auto-update.
 */
namespace DalteVo.Firmware.LibUpdate.StateProcesses
{
    using System;
    using Atomics;
    using RegisterSets;

    internal class GetFirmwareVersions
    {
        private readonly AtomicAction<Object, IFirmwareInformation, ResultInformation> _callback = new AtomicAction<Object, IFirmwareInformation, ResultInformation>();

        private readonly Bootloader _bootloader;
        private readonly BootloaderV1RegisterSet _bootloaderRegisterSet;

        private FirmwareInformation _firmwareInformation;

        private readonly Boolean _wantsToUpdate;

        internal GetFirmwareVersions(Bootloader bootloader, Boolean wantsToUpdate, Action<Object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            if (bootloader == null) throw new ArgumentNullException("bootloader");
            if (versionInfo == null) throw new ArgumentNullException("versionInfo");

            _bootloaderRegisterSet = bootloader.RegisterSet;
            _wantsToUpdate = wantsToUpdate;
            _bootloader = bootloader;
            _callback.Set(versionInfo);
        }

        internal Boolean Start()
        {
            var registerWalker = new RegisterWalker(_bootloader, ReceivedRegisterSet);

            return registerWalker.Start(_bootloaderRegisterSet);
        }

        private void ReceivedRegisterSet(Object sender, ICommunicationResponse args)
        {
            // Built here only to check CanAutoUpdate; SendRegisterSet builds a fresh instance from
            // the same register set.
            _firmwareInformation = new FirmwareInformation(_bootloader, _bootloaderRegisterSet);

            // AutoUpdate and Download both pass wantsToUpdate true, so for them this jump branch
            // is never taken.
            if (args != null && args.Success && _bootloaderRegisterSet.BmsState.State == RegisterTypes.StateRegister.States.Bootloader &&
                !_wantsToUpdate && _bootloader.MustReturnToApplication && _firmwareInformation.CanAutoUpdate)
            {
                _bootloader.ControlRegister.GotoApplication(GoneToApplication);
            }
            else if(args != null && args.Success)
            {
                SendRegisterSet(true);
            }
            else
            {
                SendRegisterSet(false);
            }
        }

        private void GoneToApplication(Object sender, ICommunicationResponse args)
        {
            // A null sender or a failed jump reports failure. After a successful jump, the whole
            // register read runs again from Start.
            if (sender != null && args.Success)
            {
                Start();
            }
            else
            {
                SendRegisterSet(false);
            }
        }

        private void SendRegisterSet(Boolean sendData)
        {
            var resultInformation = sendData ? ResultInformation.FinishedSuccessful("successfully read firmware information") : ResultInformation.Failure("failed to read the firmware information");
            // On failure the receiver gets null info together with a Failure result, never a
            // partly filled object.
            _callback.InvokeAndClear(this, sendData ? new FirmwareInformation(_bootloader, _bootloaderRegisterSet) : null, resultInformation);
        }
    }
}
