/*
 * Ties one measurement device to a ListView group, with one list item per battery slot, and keeps
 * the group header in step with the device name. The constructor subscribes to NameChanged, then
 * builds the group, then builds the items, which share that group and carry this manager as Tag.
 * Hook later rebinds the same items to another device object by slot ID. Dispose releases the
 * items and the name subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core.Logging;
using BelnoRo.Logic;
using BelnoRo.Logic.Devices;
using BelnoRo.UI.Measurements;
using System.Windows.Forms;

namespace BelnoRo.UI.Devices
{
  internal class DeviceListItemManager : IDisposable
  {
    public DeviceListItemManager(IMeasurementDevice device)
    {
      HookDevice(device);
      CreateListViewGroup();
      CreateListViewItems();
    }

    /// <summary>
    /// The chained constructor runs first, so both listeners are still null while items are built,
    /// and the null-conditional invokes drop anything raised then.
    /// </summary>
    public DeviceListItemManager(IMeasurementDevice device,
                                 Action nameChangedListener,
                                 Action<MeasurementSlotListItem> analysisStartRequest) : this(device)
    {
      NameChanged = nameChangedListener;
      AnalysisStartRequest = analysisStartRequest;
    }

    /// <summary>
    /// Each item is looked up in the new device's BatterySlots by its own slot ID cast to an index,
    /// so IDs must match slot positions. The last call refreshes the header from the new name.
    /// </summary>
    internal void Hook(IMeasurementDevice device)
    {
      HookDevice(device);
      foreach (var i in _items)
      {
        i.Group = DeviceGroup;
        i.SetBatterySlot(device.BatterySlots[(int) i.BatterySlot.ID], RestoreType.Hot);
        i.Restore();
      }

      _device_NameChanged();
    }

    private void HookDevice(IMeasurementDevice device)
    {
      _device = device;
      _device.NameChanged += _device_NameChanged;
    }

    private void CreateListViewGroup() => DeviceGroup = new ListViewGroup(_device.UniqueIdentifier, _device.Name)
    {
      Tag = this
    };

    private void CreateListViewItems()
    {
      foreach (var i in _device.BatterySlots.Select(slot => new MeasurementSlotListItem(slot, DeviceGroup)))
      {
        i.Tag = this;
        i.RequestAnalysisStart += RequestAnalysisStart;
        _items.Add(i);
        i.Restore();
      }
    }

    private void RequestAnalysisStart(MeasurementSlotListItem item) => AnalysisStartRequest?.Invoke(item);

    private void _device_NameChanged()
    {
      DeviceGroup.Header = _device.Name;
      NameChanged?.Invoke();
    }

    public ListViewGroup DeviceGroup { get; private set; }

    public MeasurementSlotListItem[] SlotItems => _items.ToArray();

    public MeasurementSlotListItem[] UnlistedItems => _items.Where(i => i.ListView == null).ToArray();

    public bool VisibleWhenDisconnected
    {
      set
      {
        foreach (var i in _items)
          i.VisibleWhenDisconnected = value;

        // The group leaves its list view only when disconnected slots are being hidden and the
        // first slot reports no connection.
        if (!value
            && !_device.BatterySlots[0].IsConnected
            && DeviceGroup.ListView != null
            && DeviceGroup.ListView.Groups.Contains(DeviceGroup))
          DeviceGroup.ListView.Groups.Remove(DeviceGroup);
      }
    }

    /// <summary>
    /// A string argument is matched against the device's UniqueIdentifier. Any other argument falls
    /// back to object reference equality.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is string)
        return _device.UniqueIdentifier.Equals(obj);
      else
        return base.Equals(obj);
    }

    public override int GetHashCode() => base.GetHashCode();

    public void Dispose()
    {
      foreach (var i in _items)
        i.Dispose();

      _device.NameChanged -= _device_NameChanged;
    }

    private event Action<MeasurementSlotListItem> AnalysisStartRequest;
    private event Action NameChanged;

    private readonly List<MeasurementSlotListItem> _items = new List<MeasurementSlotListItem>();
    private IMeasurementDevice _device;
  }
}
