/*
 * Keeps a WinForms ListView in step with connected measurement devices, showing each device as a
 * ListView group that holds its measurement slot items. Active devices and removed devices are
 * held in two concurrent dictionaries keyed by UniqueIdentifier, and removing a device moves its
 * item manager from one to the other, so a device that comes back reuses its manager. Adding slots
 * raises RequestOpenTabPage for busy slots and re-sorts the groups. Item managers call back into
 * SortDeviceList and AnalysisStartRequest, and the latter raises RequestAnalysisStart.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;

using BelnoRo.Core.Logging;
using BelnoRo.Logic.Devices;
using BelnoRo.UI.Helpers;
using BelnoRo.UI.Measurements;

namespace BelnoRo.UI.Devices
{
    internal class DeviceListViewManager
    {
        private readonly ListViewGroupSorter _deviceListSorter;
        private readonly ListView _listView;
        /// <summary>
        /// Devices currently shown in the list, keyed by UniqueIdentifier.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceListItemManager> _devices = new ConcurrentDictionary<string, DeviceListItemManager>();
        /// <summary>
        /// Managers of removed devices, kept so that adding a device with the same identifier
        /// restores its existing manager instead of creating a new one.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceListItemManager> _removedDevices = new ConcurrentDictionary<string, DeviceListItemManager>();
        /// <summary>
        /// Applied to each newly created manager; the VisibleWhenDisconnected setter updates it.
        /// </summary>
        private bool _visibleWhenDisconnected = true;

        public event Action<MeasurementSlotListItem> RequestAnalysisStart;
        public event Action<MeasurementSlotListItem> RequestOpenTabPage;

        public DeviceListViewManager(ListView listView)
        {
            _listView = listView;
            _deviceListSorter = new ListViewGroupSorter(listView);
        }

        /// <summary>
        /// Any exception from adding is logged through the device and turned into a false result,
        /// so callers only see a bool.
        /// </summary>
        public bool TryAddDevice(IMeasurementDevice device)
        {
            try
            {
                this.AddDeviceToList(device);
            }
			catch (Exception ex)
            {
                device.Log(Source.Global, ex, "Failed to add the device to the device list");
				return false;
            }

			return true;
        }

        private void AddDeviceToList(IMeasurementDevice device)
        {
            DeviceListItemManager item;

            // Is the device known, but disconnected?
            if (this._removedDevices.TryRemove(device.UniqueIdentifier, out item))
            {
                if (!this._devices.TryAdd(device.UniqueIdentifier, item))
                    throw new Exception("Couldn't restore the device to the _device list");

                this.AddDeviceGroup(item.DeviceGroup);
                this.AddSlotItems(item.UnlistedItems);
                // Only the restore path re-hooks the manager to the device object just passed in;
                // the still-listed path below does not.
                item.Hook(device);
                return;
            }

            // The device is already active, so only its group and unlisted items are put back into
            // the view.
            if (this._devices.TryGetValue(device.UniqueIdentifier, out item))
            {
                this.AddDeviceGroup(item.DeviceGroup);
                this.AddSlotItems(item.UnlistedItems);
                return;
            }

            // It's a new device
            item = new DeviceListItemManager(device, this.SortDeviceList, this.AnalysisStartRequest);
            // TryAdd fails if the same identifier was added after the lookups above; the fresh
            // manager is then disposed and the existing entry kept.
            if (!_devices.TryAdd(device.UniqueIdentifier, item))
            {
                item.Dispose();
                return;
            }

            this.AddDeviceGroup(item.DeviceGroup);
            this.AddSlotItems(item.SlotItems);
            
            // Raise measurementslot visibility if needed
            item.VisibleWhenDisconnected = _visibleWhenDisconnected;
        }

        private void AddDeviceGroup(ListViewGroup group)
        {
            // The Contains check stops a group from being added twice when a device is listed
            // again.
            if (!_listView.Groups.Contains(group))
                _listView.Groups.Add(group);
        }

        private void AddSlotItems(MeasurementSlotListItem[] items)
        {
            // AddRange takes a ListViewItem array, so the slot items are cast first.
            _listView.Items.AddRange(items.Cast<ListViewItem>().ToArray());

            // Check to see if the measurementSlot was busy so we can start to display the measurement task
            var busyItems = items.Where(item => item.IsBusy);
            foreach (MeasurementSlotListItem busyItem in busyItems)
            {
                this.RequestOpenTabPage?.Invoke(busyItem);
            }

            this.SortDeviceList();
        }

        /// <summary>
        /// Any exception is logged through the device and returned as false.
        /// </summary>
        public bool TryRemoveDevice(IMeasurementDevice device)
        {
            try
            {
                this.RemoveDeviceFromList(device);
            }
			catch (Exception ex)
            {
                device.Log(Source.Global, ex, "Failed to remove the device to the device list");
				return false;
            }

			return true;
        }

        private void RemoveDeviceFromList(IMeasurementDevice device)
        {
            DeviceListItemManager item;
            // A device that isn't in the active dictionary throws here, and TryRemoveDevice turns
            // that into false.
            if (!_devices.TryRemove(device.UniqueIdentifier, out item))
                throw new Exception("The device is not known by the device list, so it can't be removed");
            
            if (!_removedDevices.TryAdd(device.UniqueIdentifier, item))
                throw new Exception("Can't add the device to the removed devices list");

            // Slot items are removed before their group, and removing them can move the selection
            // to another device's first slot.
            this.RemoveSlotItems(item.SlotItems);
            this.RemoveDeviceGroup(item.DeviceGroup);
        }

        internal bool VisibleWhenDisconnected
        {
            // When true, each active device's group and unlisted slots are listed again, and every
            // unlisted slot gets the device group back before it is added; false only passes the
            // value to the managers.
            set
            {
                _visibleWhenDisconnected = value;

                foreach (DeviceListItemManager item in _devices.Values)
                {
                    // Raise measurementSlot visibility if needed
                    item.VisibleWhenDisconnected = value;
                    if (value)
                    {
                        this.AddDeviceGroup(item.DeviceGroup);
                        foreach (MeasurementSlotListItem slot in item.UnlistedItems)
                            slot.Group = item.DeviceGroup;

                        this.AddSlotItems(item.UnlistedItems);
                    }
                }
            }
        }


        private void SelectFirstAvailableSlot()
        {
            // Selects a slot only when nothing is selected and at least one device remains.
            if (_listView.SelectedItems.Count == 0 && _devices.Count > 0)
                this.GetFirstMeasurementSlotItem().SlotItems[0].Selected = true;
        }

        private void RemoveSlotItems(MeasurementSlotListItem[] items)
        {
            foreach (MeasurementSlotListItem item in items)
                _listView.Items.Remove(item);

            this.SelectFirstAvailableSlot();
        }

        private DeviceListItemManager GetFirstMeasurementSlotItem()
        {
            // The first value in the dictionary's enumeration, which is not necessarily the first
            // device added; the result of MoveNext is unchecked, so this depends on the caller's
            // Count check.
            System.Collections.Generic.IEnumerator<DeviceListItemManager> iter = _devices.Values.GetEnumerator();
            iter.MoveNext();
            return iter.Current;
        }

        private void RemoveDeviceGroup(ListViewGroup group)
            => _listView.Groups.Remove(group);

        /// <summary>
        /// Handed to each new manager as a callback and also called after each batch of slot items
        /// is added.
        /// </summary>
        private void SortDeviceList() 
            => _deviceListSorter.SortGroups(true);

        /// <summary>
        /// Relays an item manager's request to RequestAnalysisStart subscribers; with no
        /// subscribers nothing happens.
        /// </summary>
        private void AnalysisStartRequest(MeasurementSlotListItem item)
            => this.RequestAnalysisStart?.Invoke(item);
    }
}
