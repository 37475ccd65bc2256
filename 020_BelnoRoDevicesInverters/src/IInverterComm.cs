using System;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logging;

namespace BelnoRo.Devices.Inverters
{
    /// <summary>
    /// Adds inverter command queuing and version tracking to the plain comm interface and logger.
    /// </summary>
    public interface IInverterComm : ICommInterface, ILogger
    {
        /// <summary>
        /// Called when a different inverter version has been read, so that dependent state can
        /// follow it.
        /// </summary>
        void VersionChanged(IDischargerVersion version);

        /// <summary>
        /// Queues and processes a transaction (q/r/t)
        /// </summary>
        bool SendInverterCommand(IInverterTransaction data);

        /// <summary>
        /// Queues and processes a Bootloader command
        /// </summary>
        bool QueueInverterCommand(byte[] data, Action<object, IDischargerBootloader> callback);

        /// <summary>
        /// Queues and processes a Inverter command
        /// </summary>
        bool QueueInverterCommand(string data, Action<object, IDischargerBootloader> callback);

        /// <summary>
        /// These raise the matching events; asynchronous messages are ones the device sends without
        /// a pending request.
        /// </summary>
        void OnInverterCommandSend(string cmd);
        void OnInverterResponseReceived(InverterResponse resp);
        void OnAsyncInverterMessageReceived(InverterResponse resp);
         
        /// <summary>
        ///     Provides a dictionary with all the compatible Inverter Versions
        /// </summary>
        AllowedFirmwareVersions[] AllowedInverterVersions { get; }

        /// <summary>
        ///     Provides the compatibility object.
        /// </summary>
        AllowedInverterVersion AllowedInverter { get; }

        /// <summary>
        ///     Keeps track of the last found inverter
        /// </summary>
        DischargerVersion DischargerVersion { get; }

        /// <summary>
        ///     Contains the firmware file name
        /// </summary>
        string DischargerFirmwareFileName { get; }
        /// <summary>
        /// File name of the bootloader image, kept apart from the firmware image.
        /// </summary>
        string DischargerBootloaderFileName { get; }
    }
}
