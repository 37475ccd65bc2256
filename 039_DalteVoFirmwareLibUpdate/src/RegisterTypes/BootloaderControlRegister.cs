using DalteVo.Firmware.LibUpdate.RegisterSets;
using System;
using System.Runtime.InteropServices;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    class BootloaderControlRegister : ByteArrayRegister
    {
        /// <summary>
        /// The register length equals the marshalled size of BootloaderInformation, so the struct
        /// layout must match the device.
        /// </summary>
        private static readonly byte StructLength = (byte)Marshal.SizeOf(typeof(BootloaderInformation));
        private Action<object, BootloaderInformation> _bootloaderInformationCallback;

        internal BootloaderControlRegister(IParentDevice dev) : base(dev, Registers.BootloaderControl) { }
        public override ushort Length => StructLength;
        protected override byte[] _TryParse(byte[] data)
        {
            // Information is refreshed on every successful read, not only through ReadInfo.
            var bytes = base._TryParse(data);
            Utils.ByteArrayToStructure(bytes, out BootloaderInformation info);
            Information = info;
            return bytes;
        }

        #region Bootloader controll
        internal bool ErasePage(uint page, Action<object, ICommunicationResponse> callback)
        {
            // Command and argument are packed into one ComplexCommand and written to the control
            // register; the device acts on that write.
            return WriteRegister(Commands.ErasePage, page, callback);
        }
        internal bool EraseChip(Action<object, ICommunicationResponse> callback)
        {
            return WriteRegister(Commands.EraseChip, callback);
        }

        internal bool WriteData(uint address, Action<object, ICommunicationResponse> callback)
        {
            return WriteRegister(Commands.WriteData, address, callback);
        }

        internal bool ReadData(uint address, Action<object, ICommunicationResponse> callback)
        {
            return WriteRegister(Commands.ReadData, address, callback);
        }

        internal bool CheckCRC(ChecksumSection section, Action<object, ICommunicationResponse> callback)
        {
            return WriteRegister(Commands.CheckCRC, (uint)section, callback);
        }

        /// <summary>
        /// The callback runs when the mode-switch write is acknowledged; that does not confirm the
        /// device has finished switching.
        /// </summary>
        internal bool GotoApplication(Action<object, ICommunicationResponse> inApplication)
        {
            return WriteRegister(Commands.GotoApplication, inApplication);
        }

        internal bool GotoBootloader(Action<object, ICommunicationResponse> inBootloader)
        {
            return WriteRegister(Commands.GotoBootloader, inBootloader);
        }

        private bool WriteRegister(Commands command, Action<object, ICommunicationResponse> callback)
        {
            var cmd = new SimpleCommand() { Command = command};

            return Write(Utils.StructureToByteArray(cmd), callback);
        }

        private bool WriteRegister(Commands command, uint argument, Action<object, ICommunicationResponse> callback)
        {
            var cmd = new ComplexCommand() { Command = command, Argument = argument };
            
            return Write(Utils.StructureToByteArray(cmd), callback);
        }

        #region Status Poll
        internal bool ReadInfo(Action<object, BootloaderInformation> callback)
        {
            _bootloaderInformationCallback = callback ?? throw new ArgumentNullException(nameof(callback));

            return base.Read(StatusReceived);
        }

        /// <summary>
        /// Clears the callback before invoking it so a late response cannot call it twice; the
        /// callback also runs when the read failed, and then gets the previous Information.
        /// </summary>
        private void StatusReceived(object sender, ICommunicationResponse args)
        {
            var callback = _bootloaderInformationCallback;
            _bootloaderInformationCallback = null;

            callback?.Invoke(this, Information);
        }
        #endregion
        #endregion

        internal BootloaderInformation Information { get; private set; }
    }
}
