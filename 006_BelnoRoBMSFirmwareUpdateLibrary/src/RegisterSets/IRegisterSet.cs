using System;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets
{
    /// <summary>
    /// Marks a class whose SbsRegister fields the RegisterWalker reads one after another.
    /// </summary>
    public interface IRegisterSet
    {
    }

    internal interface ICustomRegisterSet : IRegisterSet
    {
        /// <summary>
        /// Readout of a custom set needs a preparation step whose completion is reported through
        /// ready.
        /// </summary>
        bool PrepareRegisterSetReadout(Action<object, ISBSResponse> ready);
    }

    /// <summary>
    /// A set that holds its register sets in an ICustomRegisterSet[] field; the walker reads those
    /// instead of the provider itself.
    /// </summary>
    internal interface IDynamicRegisterSet : IRegisterSet
    {
    }

    /// <summary>
    /// The register addresses of the bootloader (device address 0x54), the same map as the
    /// DalteVo bootloader: members without an initializer count up from 0x60, so BootloaderData is
    /// 0x61 through DeviceID at 0x65.
    /// </summary>
    internal enum Registers
    {
        BmsVersion = 26,
        BmsState = 84,
        BootloaderControl = 0x60,
        BootloaderData,
        BootloaderStatus,
        VendorID,
        ProductID,
        DeviceID,
        /// <summary>
        /// The authentication data: the TEA key the device holds for the firmware transfer.
        /// </summary>
        AuthenticationData = 0x81
    }
}
