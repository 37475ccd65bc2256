using System;
using System.Collections.Concurrent;
using System.Threading;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;
using DalteVo.Firmware.LibUpdate;
using DalteVo.Firmware.LibUpdate.Communication;

namespace BelnoRo.Tests.LibUpdate
{
    /// <summary>
    /// A test-played bootloader device: it answers the register reads and writes of LibUpdate on
    /// its own thread, as the USB bootloader does, and keeps a flash image, its state (application
    /// or bootloader) and the status of the last command.
    /// </summary>
    internal class PlayedBootloader : Bootloader
    {
        internal const uint StartAddress = 0x1000, ApplicationSize = 256, PageSize = 128;
        internal readonly byte[] Flash = new byte[StartAddress + ApplicationSize];
        /// <summary>
        /// A bootloader control command the device refuses (NAK).
        /// </summary>
        internal byte RefusedCommand;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly byte[] _status = new byte[5];
        private ushort _state = 1;
        private uint _pointer;

        internal PlayedBootloader(string firmwareDirectory)
        {
            FirmwareDirectory = firmwareDirectory;
            new Thread(() => { foreach (var answer in _queue.GetConsumingEnumerable()) answer(); }) { IsBackground = true }.Start();
        }

        public override string FirmwareDirectory { get; }
        public override string FileExtension => ".fwbin";
        public override bool MustReturnToApplication => true;
        public override IProgrammingParameters ProgrammingParameters => null;
        public override bool UseLargeBlockExtension => false;
        public override bool DeviceConnected => true;
        public override void Prepare() { }
        public override void ResetCommunication() { }

        public override bool Read(IRegister reg, Action<object, ICommunicationResponse> callback)
        {
            _queue.Add(() =>
            {
                var data = Answer(reg.RegAddress, reg.Length);
                callback(this, new BaseResponse(FailureCode.None, reg.RegAddress, data, data));
            });
            return true;
        }

        public override bool Write(IRegister reg, Action<object, ICommunicationResponse> callback)
        {
            var value = reg.RawWriteValue;
            _queue.Add(() => callback(this, new BaseResponse(Take(reg.RegAddress, value) ? FailureCode.None : FailureCode.DeviceNak, reg.RegAddress, null, null)));
            return true;
        }

        private byte[] Answer(byte address, int length)
        {
            var data = new byte[length];
            switch (address)
            {
                case 0x54: // state: 0 is the bootloader
                    BitConverter.GetBytes(_state).CopyTo(data, 0);
                    break;
                case 0x60: // bootloader information: v1.0, the application on pages 32 and 33
                    data[0] = 1;
                    var layout = new uint[] { (uint)Flash.Length, ApplicationSize, 0, (uint)Flash.Length / PageSize, PageSize, StartAddress / PageSize,
                        (uint)Flash.Length / PageSize, StartAddress, (uint)Flash.Length - 1, ApplicationSize / PageSize };
                    Buffer.BlockCopy(layout, 0, data, 4, layout.Length * 4);
                    break;
                case 0x61: // data
                    Array.Copy(Flash, _pointer, data, 0, length);
                    _pointer += (uint)length;
                    break;
                case 0x62: // status
                    _status.CopyTo(data, 0);
                    break;
                case 0x63: // vendor and product ID
                case 0x64:
                    data[0] = 0x42;
                    break;
            }
            return data;
        }

        private bool Take(byte address, byte[] value)
        {
            if (address == 0x61)
            {
                value.CopyTo(Flash, _pointer);
                _pointer += (uint)value.Length;
            }
            else if (address == 0x60)
            {
                if (value[0] == RefusedCommand)
                    return false;
                if (value[0] == 3 || value[0] == 4) // write or read data from an address
                    _pointer = BitConverter.ToUInt32(value, 1);
                if (value[0] == 6 || value[0] == 7) // go to the bootloader or the application
                    _state = (ushort)(value[0] - 6);
            }
            BitConverter.GetBytes(_pointer).CopyTo(_status, 1);
            return true;
        }
    }
}
