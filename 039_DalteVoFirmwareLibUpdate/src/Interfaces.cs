using System;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibUpdate
{
    /// <summary>
    /// Information returned to the user when requested
    /// </summary>
    public interface IFirmwareInformation
    {
        /// <summary>
        /// Returns the vendor ID of the loaded device
        /// </summary>
        ushort VendorID { get; }

        /// <summary>
        /// Returns the product ID of the loaded device
        /// </summary>
        ushort ProductID { get; }

        /// <summary>
        /// Returns the firmware version of the loaded device
        /// </summary>
        Version FirmwareVersion { get; }

        /// <summary>
        /// Returns the bootloader version of the loaded device
        /// </summary>
        Version BootloaderVersion { get; }

        /// <summary>
        /// Returns the hardware revision of the loaded device
        /// </summary>
        HardwareRevision HardwareRevision { get; }

        /// <summary>
        /// Returns the mechanical expansion number in the mesh network
        /// </summary>
        int MechanicalPatchID { get; }

        /// <summary>
        /// Returns if the loaded device has an update available
        /// </summary>
        bool HasUpdate { get; }

        /// <summary>
        /// Returns if the loaded device can be updated by the user
        /// </summary>
        bool CanAutoUpdate { get; }

        /// <summary>
        /// Returns the full available flash memory size of the device.
        /// </summary>
        uint FlashSize { get; }

        /// <summary>
        /// Returns the firmware section size of the device.
        /// </summary>
        uint ApplicationSize { get; }

        /// <summary>
        /// Returns information about the available Erase Pages on the device.
        /// </summary>
        uint Pages { get; }

        /// <summary>
        /// Returns information about the size of the Erase Page on the device.
        /// </summary>
        uint PageSize { get; }

        /// <summary>
        /// Returns the start page where the firmware section starts on the device.
        /// </summary>
        uint ApplicationStartPage { get; }

        /// <summary>
        /// Returns the address where the firmware section starts on the device.
        /// </summary>
        uint ApplicationStartAddress { get; }

        /// <summary>
        /// Returns a byte array that is the microcontroller id on the device.
        /// </summary>
        byte[] DeviceIdSignature { get; }

        /// <summary>
        /// Returns information about the feature codes on the device.
        /// </summary>
        FeatureCodes Features { get; }

    }

    /// <summary>
    /// This interface is used to get information about a communication response
    /// </summary>
    public interface ICommunicationResponse {
        /// <summary>
        /// The register address from the device communication returned
        /// </summary>
        byte RegAddress { get; }

        /// <summary>
        /// Filtered feedback from the device communication
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// All bytes returned from a device communication
        /// </summary>
        byte[] BusData { get; }

        /// <summary>
        /// Returns if the device communication had an error
        /// </summary>
        FailureCode ErrorCode { get; }

        /// <summary>
        /// Returns if the device communication returned with a success
        /// </summary>
        bool Success { get; }
    }

    /// <summary>
    /// A communications driver that can be rolled back to its last synced state.
    /// </summary>
    public interface ICommunicationClient {
        /// <summary>
        /// Returns the current driver to its last synced state.
        /// </summary>
        bool ResetState();
    }

    /// <summary>
    /// Notifies listeners when devices are plugged in or unplugged.
    /// </summary>
    public interface IDeviceChangeProvider {
        /// <summary>
        /// Event raised when a device is connected to the system.
        /// </summary>
        event EventHandler OnDeviceArrival;

        /// <summary>
        /// Event raised when a device is disconnected from the system.
        /// </summary>
        event EventHandler OnDeviceRemoval;
    }
}
