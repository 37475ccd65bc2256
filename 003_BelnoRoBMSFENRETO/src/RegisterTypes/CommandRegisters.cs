using System;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterTypes
{
    /// <summary>
    /// The service commands the BMS takes in its manufacturer access register.
    /// </summary>
    [Serializable]
    public class BmsCommandRegister : UInt16Register
    {
        private const ushort GotoTransportCommand = 0x0001;
        private const ushort HardwareResetCommand = 0x0002;

        public BmsCommandRegister(IParentDevice dev) : base(dev, Registers.ManufacturerAccess, ReadMode.None, "Command") { }

        /// <summary>
        /// Sends the BMS into transport mode; the write goes through the parent device on its
        /// channel.
        /// </summary>
        public bool GotoTransport(IBMSChannel channel, Action<object, ISBSResponse> done) => Write(GotoTransportCommand, done);

        public bool DoHardwareReset(IBMSChannel channel, Action<object, ISBSResponse> done) => Write(HardwareResetCommand, done);
    }

    /// <summary>
    /// Reads the number of entries in the event log and takes the log commands: a readout starts
    /// at the first entry and holds the log until Done releases it.
    /// </summary>
    [Serializable]
    public class LogControlRegister : UInt16Register
    {
        private const ushort DoneCommand = 0x0000;
        private const ushort StartReadoutCommand = 0x0001;
        private const ushort EraseCommand = 0x0002;

        public LogControlRegister(IParentDevice dev, ReadMode mode) : base(dev, Registers.LogControl, mode, "Log entries") { }

        public bool StartReadout(Action<object, ISBSResponse> done) => Write(StartReadoutCommand, done);

        public bool Erase(Action<object, ISBSResponse> done) => Write(EraseCommand, done);

        /// <summary>
        /// Releases the log; the answer is not awaited.
        /// </summary>
        public void Done() => Write(DoneCommand, (sender, response) => { });
    }
}
