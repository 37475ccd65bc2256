using System;
using System.Linq;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Logic.StateMachine.BlockingActions
{
    /// <summary>
    /// Updates the firmware of the battery's BMS (through a BMS plug-in that can update, else through
    /// the BMS firmware update library on the slot's BMS channel, which a connected cable adapter
    /// leads to the battery) or of the cable adapter (through the library on the base channel). The
    /// argument is the firmware file to write, a battery profile whose plug-in updates the BMS, or
    /// nothing (or the device itself) for the newest firmware found for the device.
    /// </summary>
    public class FirmwareUpdateAction : BlockingAction
    {
        private readonly BootloadDevice _device;
        private IProgressMonitor _progress;

        public FirmwareUpdateAction(BootloadDevice device)
        {
            _device = device;
        }

        public override string Name => "Firmware update " + _device;

        public override bool CloseGuiWhenFinished => true;

        public override LogicState LogicState => LogicState.Busy;

        public override object[] GetAvailableStartArguments()
        {
            return _device == BootloadDevice.Cable
                ? Bootloader.AllAvailableFirmwareFiles.Cast<object>().ToArray()
                : BatteryDB.GetAllProfilesSupporting<IFirmwareUpdate>();
        }

        public override string GetStartArgumentsTypeName() => _device == BootloadDevice.Cable ? "Firmware file" : base.GetStartArgumentsTypeName();

        protected override bool TryStart(object[] arguments)
        {
            var file = arguments.OfType<string>().FirstOrDefault();
            _progress = Slot.CreateProgressMonitor(Name);

            bool started;
            IFirmwareUpdate plugin = null;
            if (_device == BootloadDevice.Cable || !TryGetPlugin(arguments, out plugin) && !TryGetPlugin(new object[] { (Slot as BatterySlot)?.BMSPlugin }, out plugin))
            {
                // the library claims the channel itself: the cable's BMS channel to the battery, or
                // the base channel beneath it to the cable
                var bootloader = new Bootloader(false);
                var channel = _device == BootloadDevice.Cable ? Slot.BMSChannel.BaseChannel : Slot.BMSChannel;
                started = file == null
                    ? bootloader.Update(channel, _progress, Updated)
                    : bootloader.Update(channel, file, _progress, Updated);
            }
            else
            {
                started = file == null
                    ? plugin.Update(_device, _progress, Updated)
                    : plugin.Update(_device, file, _progress, Updated);
            }

            if (!started)
                CloseProgress();
            return started;
        }

        /// <summary>
        /// The slot takes no commands while its monitor is open, and only a monitor that was shown
        /// closes; one that the update never showed (nothing to update, or no start) is shown to close.
        /// </summary>
        private void CloseProgress()
        {
            _progress?.ShowMonitor();
            _progress?.Done();
        }

        private void Updated(BMSPrepeareResult result, ResultInformation information)
        {
            CloseProgress();
            Finish(information?.Type ?? (result == BMSPrepeareResult.Success ? MessageType.Info : MessageType.Error),
                information?.Message ?? "Firmware update: " + result);
        }
    }
}
