/*
 * Marker and extension interfaces for register sets, plus the numeric register addresses.
 */
using System;
using DalteVo.Firmware.LibUpdate.Atomics;


namespace DalteVo.Firmware.LibUpdate.RegisterSets
{
    /// <summary>
    /// Marks a class whose Register fields the RegisterWalker reads one after another.
    /// </summary>
    public interface IRegisterSet
    {
    }

    /// <summary>
    /// A set that runs a preparatory step before its readout and signals it through the ready
    /// callback with the device response.
    /// </summary>
    internal interface ICustomRegisterSet : IRegisterSet
    {
        bool PrepareRegisterSetReadout(Action<object, ICommunicationResponse> ready);
    }

    /// <summary>
    /// A set whose child sets vary in number. CreateStorageArray receives the count and
    /// DynamicRegisterSets exposes the children.
    /// </summary>
    internal interface IDynamicRegisterSet : IRegisterSet
    {
        string DynamicTagFormat { get; }
        void CreateStorageArray(int count);
        IRegisterSet[] DynamicRegisterSets { get; }
    }

    internal enum Registers
    {
        ManufacturerAccess = 0,
        BmsVersion = 26,
        BmsState = 84,
        /// <summary>
        /// The entries after this one count up implicitly. BootloaderData is 0x61, BootloaderStatus
        /// 0x62, and so on up to HardwareInfo at 0x66, which stays below AuthenticationControl at
        /// 0x80.
        /// </summary>
        BootloaderControl = 0x60,
        BootloaderData,
        BootloaderStatus,
        VendorID,
        ProductID,
        DeviceID,
        HardwareInfo,
        AuthenticationControl = 0x80,
        AuthenticationData = 0x81

    }
}
