/*
 * Keeps a dropdown listing one button per device, sorted by button text, with a disabled
 * placeholder whenever no device is registered. Buttons are keyed by UniqueIdentifier, and the Try
 * methods log failures against the device and return false. A button reporting a name change is
 * removed and reinserted to keep the order.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Forms;
using BelnoRo.Core.Logging;
using BelnoRo.Logic.Devices;
using BelnoRo.Text;

namespace BelnoRo.UI.Devices
{
  internal class DeviceMenuManager
  {
    public DeviceMenuManager(Form parent, ToolStripMenuItem menu)
    {
      _parent = parent;
      _menuRoot = menu;
      TryAddNoDevicesMenuEntry();
    }

    private void TryAddNoDevicesMenuEntry()
    {
      if (_devices.Count != 0)
        return;

      var item = _menuRoot.DropDownItems.Add(Strings.NoDevicesWithSettings);
      item.Enabled = false;
    }

    public bool TryAddDevice(IMeasurementDevice device)
    {
      try
      {
        AddDeviceToMenu(device);
      }
      catch (Exception ex)
      {
        device.Log(Source.GUI, ex, "Failed to add the device to the menu");
        return false;
      }

      return true;
    }

    private void AddDeviceToMenu(IMeasurementDevice device)
    {
      // The placeholder is cleared before any button goes in, because the sorted insert casts
      // every dropdown item to DeviceMenuButton.
      TryRemoveNoDeviceMenuEntry();
      var newButton = new DeviceMenuButton(device, _parent, DeviceNameChanged);
      newButton.Initialize();
      // A duplicate identifier disposes the new button, which unhooks its device events, then
      // throws for TryAddDevice to log.
      if (!_devices.TryAdd(device.UniqueIdentifier, newButton))
      {
        newButton.Dispose();
        throw new Exception("Cannot add the device to the device menu, the device has already been added");
      }

      AddButtonToSortedMenu(newButton);
    }

    private void TryRemoveNoDeviceMenuEntry()
    {
      if (_devices.Count == 0)
        _menuRoot.DropDownItems.Clear();
    }

    /// <summary>
    /// Inserts before the first item that sorts after the button. With A and C listed, adding B
    /// stops at index 1 and inserts there. If nothing sorts after it, i ends equal to the count and
    /// the button is appended.
    /// </summary>
    private void AddButtonToSortedMenu(DeviceMenuButton button)
    {
      var i = 0;
      for (; i < _menuRoot.DropDownItems.Count; i++)
      {
        if ((_menuRoot.DropDownItems[i] as DeviceMenuButton).CompareTo(button) > 0)
        {
          _menuRoot.DropDownItems.Insert(i, button);
          break;
        }
      }

      if (i == _menuRoot.DropDownItems.Count)
        _menuRoot.DropDownItems.Add(button);
    }

    public bool TryRemoveDevice(IMeasurementDevice device)
    {
      try
      {
        RemoveDevice(device);
      }
      catch (Exception ex)
      {
        device.Log(Source.GUI, ex, "Failed to remove the device from the menu");
        return false;
      }

      return true;
    }

    private void RemoveDevice(IMeasurementDevice dev)
    {
      if (_devices.TryRemove(dev.UniqueIdentifier, out var btn))
      {
        _menuRoot.DropDownItems.Remove(btn);
        btn.Dispose();
      }

      // An unknown device removes nothing, but the placeholder is still restored if the menu is
      // empty.
      TryAddNoDevicesMenuEntry();
    }

    private void DeviceNameChanged(object sender, EventArgs e)
    {
      if (!(sender is DeviceMenuButton btn))
        return;

      _menuRoot.DropDownItems.Remove(btn);
      AddButtonToSortedMenu(btn);
    }

    private readonly ToolStripMenuItem _menuRoot;
    private readonly Form _parent;
    private readonly ConcurrentDictionary<string, DeviceMenuButton> _devices = new ConcurrentDictionary<string, DeviceMenuButton>();
  }
}
