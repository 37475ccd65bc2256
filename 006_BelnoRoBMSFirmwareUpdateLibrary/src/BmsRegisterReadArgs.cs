using System;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary
{
    /// <summary>
    /// Details the result of a BMS firmware library register
    /// -read or -write
    /// response.
    /// </summary>
    class BmsRegisterReadArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new read response.
        /// </summary>
        /// <param name="success">
        /// Whether or not the read/write
        /// operation was successful.
        /// </param>
        internal BmsRegisterReadArgs(bool success)
        { Success = success; }

        /// <summary>
        /// Whether or not the read operation was
        /// successful.
        /// </summary>
        internal bool Success { get; private set; }

        /// <summary>
        /// Text representation of the read status.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        { return "CommResponse: " + (Success ? "success" : "failed"); }
    }
}
