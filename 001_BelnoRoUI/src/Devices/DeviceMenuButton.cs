/*
 * Shows one device as a menu item whose text is the device's full name plus flag letters. The
 * owner learns of name changes through the text-changed callback so it can re-sort. The
 * constructor subscribes to three device events, and Initialize must then be called to attach the
 * click handler and add the flags. Clicking opens a DeviceInfoForm owned by the given form.
 * Dispose drops the device subscriptions.
 */
using System;
using BelnoRo.Logic.Devices;
using System.Text;
using System.Windows.Forms;

namespace BelnoRo.UI.Devices
{
  internal class DeviceMenuButton : ToolStripMenuItem, IComparable<DeviceMenuButton>
  {
    public DeviceMenuButton(IMeasurementDevice dev, Form form, EventHandler textChanged)
      : base(dev.FullName)
    {
      Device = dev;
      Device.NameChanged += _device_NameChanged;
      Device.SimulationModeChanged += _device_SimulationModeChanged;
      Device.DebugTracesChanged += _device_DebugTracesChanged;
      _form = form;
      if (textChanged != null)
        _deviceTextChanged += textChanged;
    }

    public IMeasurementDevice Device { get; }

    public void Initialize()
    {
      Click += DeviceMenuButtonClicked;
      UpdateButtonText();
    }

    private void DeviceMenuButtonClicked(object sender, EventArgs e)
    {
      var form = new DeviceInfoForm((sender as DeviceMenuButton).Device);
      form.Show(_form);
    }

    /// <summary>
    /// Device events may arrive off the UI thread, so each handler re-queues itself on the form's
    /// thread with BeginInvoke and touches Text only there.
    /// </summary>
    private void _device_NameChanged()
    {
      if (_form.InvokeRequired)
      {
        _form.BeginInvoke(new Action(_device_NameChanged));
        return;
      }

      UpdateButtonText();
      _deviceTextChanged?.Invoke(this, EventArgs.Empty);
    }

    private void _device_SimulationModeChanged()
    {
      if (_form.InvokeRequired)
      {
        _form.BeginInvoke(new Action(_device_SimulationModeChanged));
        return;
      }

      UpdateButtonText();
    }

    private void _device_DebugTracesChanged()
    {
      if (_form.InvokeRequired)
      {
        _form.BeginInvoke(new Action(_device_DebugTracesChanged));
        return;
      }

      UpdateButtonText();
    }

    private void UpdateButtonText()
    {
      var textBuilder = new StringBuilder(Device.FullName);
      AddDeviceFlags(textBuilder);
      Text = textBuilder.ToString();
    }

    /// <summary>
    /// Adds nothing when neither flag is set. With both set, a device named Probe shows "Probe
    /// Flags: (ST)".
    /// </summary>
    private void AddDeviceFlags(StringBuilder builder)
    {
      if (!Device.DeviceInfo.IsSimulating 
          && !Device.DeviceInfo.DebugTracing)
        return;

      builder.Append(" Flags: (");
      if (Device.DeviceInfo.IsSimulating)
        builder.Append("S");

      if (Device.DeviceInfo.DebugTracing)
        builder.Append("T");
      builder.Append(")");
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Device.NameChanged -= _device_NameChanged;
        Device.SimulationModeChanged -= _device_SimulationModeChanged;
        Device.DebugTracesChanged -= _device_DebugTracesChanged;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The displayed text, flags included, sets the menu order by ordinal comparison.
    /// </summary>
    public int CompareTo(DeviceMenuButton other) => string.Compare(Text, other.Text, StringComparison.Ordinal);


    private readonly Form _form;
    private readonly EventHandler _deviceTextChanged;
  }
}
