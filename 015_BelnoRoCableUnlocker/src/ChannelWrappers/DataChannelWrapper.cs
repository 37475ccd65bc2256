using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes.ConverterRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.ChannelWrappers
{
    /// <summary>
    /// The cable's data channel to the battery interface: commands go to the settings register,
    /// data is sent and received through its data registers.
    /// </summary>
    internal class DataChannelWrapper
    {
        internal readonly SettingsRegister Settings;
        internal readonly DataRegister RecvData;
        internal readonly DataRegister SendData;

        internal DataChannelWrapper(IParentDevice dev)
        {
            Settings = new SettingsRegister(dev);
            RecvData = new DataRegister(dev, DataRegisters.RecvData);
            SendData = new DataRegister(dev, DataRegisters.SendData);
        }
    }
}
