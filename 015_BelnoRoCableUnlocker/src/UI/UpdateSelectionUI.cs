using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker.UI
{
    /// <summary>
    /// The cable's firmware dialog: the update dialog of the firmware update library for the cable
    /// of the unlocker's battery slot.
    /// </summary>
    public class UpdateSelectionUI : BMS.FirmwareUpdateLibrary.UI.UpdateSelectionUI
    {
        public UpdateSelectionUI(DeviceUnlocker unlocker)
            : base(new Bootloader(true), unlocker.BatterySlot, BootloadDevice.Cable, false)
        {
        }
    }
}
