using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker.UI
{
    /// <summary>
    /// The cable's unlock form: the update dialog of the firmware update library for the cable of
    /// the unlocker's battery slot (the library claims the channel for each of its reads), with
    /// Unlock and Lock, whose outcome a message box shows.
    /// </summary>
    public class UpdateSelectionUI : BMS.FirmwareUpdateLibrary.UI.UpdateSelectionUI
    {
        private readonly DeviceUnlocker _unlocker;

        public UpdateSelectionUI(DeviceUnlocker unlocker)
            : base(new Bootloader(false), unlocker.BatterySlot, BootloadDevice.Cable, false)
        {
            _unlocker = unlocker;
            AddButton("btUnlock", "Unlock", 170, () => _unlocker.Unlock(_unlocker.BatterySlot.DeviceChannel as IBMSChannel,
                info => Report(info.Success ? "The cable adapter is unlocked." : "The cable adapter could not be unlocked.")));
            AddButton("btLock", "Lock", 251, () => _unlocker.Lock(args => Report(args.Success ? "The cable adapter is locked." : "The cable adapter could not be locked.")));
        }

        /// <summary>
        /// The slot polls the cable too, so a start that finds the channel claimed is tried again
        /// for up to 100 ms, as the dialog's own readout does.
        /// </summary>
        private void AddButton(string name, string text, int left, Func<bool> start)
        {
            var button = new Button { Name = name, Text = text, Location = new Point(left, 142), Size = new Size(75, 23), UseVisualStyleBackColor = true };
            button.Click += (sender, e) =>
            {
                for (var attempts = 10; !start(); Thread.Sleep(10))
                {
                    if (--attempts == 0)
                    {
                        Report("The cable adapter is busy.");
                        return;
                    }
                }
            };
            Controls.Add(button);
        }

        private void Report(string message) => this.RunOnGuiAsync(() => MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information));
    }
}
