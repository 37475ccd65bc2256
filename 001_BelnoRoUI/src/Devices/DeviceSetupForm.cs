/*
 * Shows a dialog with discharger and charger drop-downs and a list of device groups. The
 * constructor stores the device manager and the bound-device array, then builds the controls.
 * UpdateConnectedDevices may be called from any thread. It moves itself to the UI thread,
 * remembers both current selections, refills both lists, and then restores each selection by
 * index. If an index no longer fits, it falls back to the first item. Closing the form disposes
 * it.
 */
namespace BelnoRo.UI.Devices
{
    using System;
    using BelnoRo.Core;
    using BelnoRo.Text;
    using System.Collections.Generic;
    using BelnoRo.Core.GUI.Extensions;
    using BelnoRo.Core.Logging;
    using System.Windows.Forms;

    internal partial class DeviceSetupForm : Form
    {
        private int _selectedDischargerIndex;
        private int _selectedChargerIndex;

        private object _uiDeviceManager;
        private object[] _boundDevices;

        public DeviceSetupForm(object uiDeviceManager, Dictionary<string, object> connectedDevices, object[] boundDevices)
        {
            _uiDeviceManager = uiDeviceManager;
            _boundDevices = boundDevices;

            // This runs before InitializeComponent, so whatever it sets on the form is already in
            // place when the designer code creates and sizes the controls.
            FormExtensions.BeginIgnoreDPI(this);
            InitializeComponent();
        }

        private void buttonGroup_Click(object sender, EventArgs e)
        {
        }

        public void UpdateBoundDevices(object[] boundDevices)
        {
        }

        public void UpdateConnectedDevices(Dictionary<string, object> connectedDevices)
        {
            // BeginInvoke queues the same call on the UI thread and returns at once, so a
            // background caller does not wait for the lists to be rebuilt.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Dictionary<string, object>>(UpdateConnectedDevices), new object[] { connectedDevices });
                return;
            }

            try
            {
                // The selections are read before Items.Clear, because clearing resets
                // SelectedIndex to -1. A -1 (nothing selected) is turned into 0, so the restore
                // step below picks the first item.
                _selectedDischargerIndex = comboBoxDischargers.SelectedIndex;
                _selectedChargerIndex = comboBoxChargers.SelectedIndex;

                if (_selectedDischargerIndex < 0)
                {
                    _selectedDischargerIndex = 0;
                }
                if (_selectedChargerIndex < 0)
                {
                    _selectedChargerIndex = 0;
                }

                comboBoxDischargers.BeginUpdate();
                comboBoxChargers.BeginUpdate();

                comboBoxDischargers.Items.Clear();
                comboBoxChargers.Items.Clear();

                // The charger list always gets this entry at index 0, so it is never empty and the
                // charger fallback always has an item to select.
                comboBoxChargers.Items.Add(Strings.GeneralNone);

                foreach (var device in connectedDevices)
                {
                }

                // Example: the discharger was at index 3 and the list now has 2 items. 2 > 3 is
                // false, so index 0 is selected. With 0 items, nothing is selected.
                if (comboBoxDischargers.Items.Count > _selectedDischargerIndex)
                {
                    comboBoxDischargers.SelectedIndex = _selectedDischargerIndex;
                }
                else if (comboBoxDischargers.Items.Count > 0)
                {
                    comboBoxDischargers.SelectedIndex = 0;
                }
                if (comboBoxChargers.Items.Count > _selectedChargerIndex)
                {
                    comboBoxChargers.SelectedIndex = _selectedChargerIndex;
                }
                else if (comboBoxChargers.Items.Count > 0)
                {
                    comboBoxChargers.SelectedIndex = 0;
                }

                comboBoxDischargers.EndUpdate();
                comboBoxChargers.EndUpdate();
            }
            catch (Exception e)
            {
                // The bare throw keeps the original stack trace after logging. When this runs
                // through BeginInvoke, the exception is raised on the UI thread, not in the
                // original caller.
                Logger.Log(Source.GUI, e, "DeviceSetupForm->UpdateConnectedDevices");
                throw;
            }
        }

        private void buttonDone_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void DeviceSetupForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The form is disposed as soon as it closes, so this instance cannot be shown again.
            Dispose();
        }
    }
}
