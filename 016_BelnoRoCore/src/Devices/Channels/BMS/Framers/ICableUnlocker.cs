#region + Imports +

using BelnoRo.Core.Plugins;
using System;
using System.Windows.Forms;

#endregion

namespace BelnoRo.Core.Devices.Channels.BMS.Framers
{
    /// <summary>
    /// Interface to describe the cable unlocker
    /// </summary>
    public interface ICableUnlocker : IBMSClient
    {
        /// <summary>
        /// Gets the form where the cable digits can be entered.
        /// </summary>
        /// <returns>Unlocking form</returns>
        Form GetUnlockForm();

        /// <summary>
        /// Locks the cable connector.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool Lock(Action<CableAdapterEventArgs> callback);

        /// <summary>
        /// Sends a low level command.
        /// </summary>
        /// <param name="command">The command byte.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>True: Valid Response; False otherwise</returns>
        bool SendCommand(int command, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Authenticates the cable connector.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool Authenticate(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Initializes the cable connector.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool Initialize(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Resets the bus.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool ResetBus(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Sets the battery output low.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SetBatteryOutputLow(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Sets the battery output high.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SetBatteryOutputHigh(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Goto bootloader.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool GotoBootloader(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Resets the FIFO.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool ResetFifo(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Forces the connector detect.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool ForceConnectorDetect(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Fire a single pulse on the battery output.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool PulseBatteryOutput(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Switches the adapter to the discharge mode.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SetDischargeMode(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Switches the adapter to the charge mode.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SetChargeMode(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Reads the cable interface object.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool ReadInterface(EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Writes the cable interface object.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool WriteInterface(byte[] data, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Enables or Disables the HSI trimming.
        /// </summary>
        /// <param name="forceDefault">The force default flag.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool DisableHsiTrimming(bool forceDefault, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Selects the clock source oszillator.
        /// </summary>
        /// <param name="clock">Either HSI or HSE.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SelectClockSource(ClockSourceSelection clock, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Selects the GPIO output speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SelectGpioOutputSpeed(GpioSpeedSelection speed, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Sets the HSI configuration.
        /// </summary>
        /// <param name="setpoint">The setpoint.</param>
        /// <param name="tolerance">The tolerance.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SetHsiConfiguration(ushort setpoint, ushort tolerance, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Gets the interface object.
        /// </summary>
        /// <param name="stats">The statistics.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool GetInterfaceObject(int stats, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Sets the interface object.
        /// </summary>
        /// <param name="stats">The statistics.</param>
        /// <param name="data">The data.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool SetInterfaceObject(int stats, byte[] data, EventHandler<CableAdapterEventArgs> callback);

        /// <summary>
        /// Gets the interface objects.
        /// </summary>
        /// <value>
        /// The interface objects.
        /// </value>
        object[] InterfaceObjects { get; }
    }
}
