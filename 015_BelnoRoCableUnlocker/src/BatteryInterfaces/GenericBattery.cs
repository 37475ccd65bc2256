/*
 * Base battery handler bound to a DeviceUnlocker parent and a BMS channel. On a state change,
 * LogicStateChange asks the overridable OnLogicStateChange hook first. Only when the hook answers
 * Advance does it send the state's cable command through the parent, reporting Error if that send
 * fails and CommStarted otherwise. Subclasses change behaviour through that hook, LogicStateTick,
 * BlockAutoCloseOnFinish and CableState, while slot and state are read live from the parent.
 */
using System;
using BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.CableUnlocker.BatteryInterfaces;
using BelnoRo.Core.Devices.Channels.BMS.Framers;

namespace BelnoRo.CableUnlocker.BatteryInterfaces
{
    internal class GenericBattery
    {

        internal object[] Objects { get; set; } = new object[0];
        internal GenericBattery(DeviceUnlocker parent, IBMSChannel channel)
        {
            Parent = parent;
            Channel = channel;
        }

        internal virtual ChangeResponse LogicStateChange(LogicState state, EventHandler<CableAdapterEventArgs> callback)
        {
            var response = OnLogicStateChange(state);
            if (response != ChangeResponse.Advance)
            {
                return response;
            }

            // ToCableCommand throws for a state it does not map, and NoAnalyzer still sends
            // Commands.None as a byte.
            if (!Parent.InternalSendCommand((byte)state.ToCableCommand(), callback))
            {
                return ChangeResponse.Error;
            }

            return ChangeResponse.CommStarted;
        }

        protected virtual ChangeResponse OnLogicStateChange(LogicState state)
        {
            return ChangeResponse.Advance;
        }

        /// <summary>
        /// The default tick does nothing and lets the workflow advance.
        /// </summary>
        internal virtual ChangeResponse LogicStateTick(LogicState state, int msStateTime, int msDelta,
            EventHandler<CableAdapterEventArgs> callback)
        {
            return ChangeResponse.Advance;
        }

        internal virtual bool BlockAutoCloseOnFinish
        {
            get
            {
                return true;
            }
        }

        internal DeviceUnlocker Parent { get; }
        internal ICableUnlocker ParentInterface => Parent;

        internal IBatterySlotBase BatterySlot => Parent.BatterySlot;

        internal LogicState LogicState => Parent.LogicState;

        internal virtual string CableState => "Operational";
        internal IBMSChannel Channel { get; }
    }
}
