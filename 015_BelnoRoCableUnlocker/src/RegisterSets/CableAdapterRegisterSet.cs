using System;
using System.Linq;
using BelnoRo.CableUnlocker.RegisterTypes;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterSets
{
    /// <summary>
    /// Every register of the cable adapter. The interface objects are read one by one on request,
    /// so the register walker leaves the array out.
    /// </summary>
    [Serializable]
    internal class CableAdapterRegisterSet : UnlockRegisterSet
    {
        internal const int InterfaceObjectCount = 4;

        internal BmsStateRegister State;
        internal ByteArrayRegister UnlockData;
        internal FlagRegister CableDetect;
        internal CanStatusRegister CanStatus;
        internal HsiStatusRegister HsiStatus;
        internal AnalogDataRegister AnalogData;
        internal BootloaderControlRegister BootloaderControl;
        internal ByteArrayRegister[] InterfaceObjects;

        internal CableAdapterRegisterSet(IParentDevice dev) : base(dev)
        {
            State = new BmsStateRegister(dev);
            UnlockData = new ByteArrayRegister(dev, Registers.UnlockData);
            CableDetect = new FlagRegister(dev, Registers.CableDetect);
            CanStatus = new CanStatusRegister(dev);
            HsiStatus = new HsiStatusRegister(dev);
            AnalogData = new AnalogDataRegister(dev);
            BootloaderControl = new BootloaderControlRegister(dev);
            InterfaceObjects = Enumerable.Range(0, InterfaceObjectCount)
                .Select(i => new ByteArrayRegister(dev, Registers.InterfaceObjects + i)).ToArray();
        }
    }
}
