/*
 * Splits a register write payload into CAN write frames: the first carries up to 5 data bytes and
 * each later one up to 7. Callers call CreateNextWritePacket until LastPacket is true, and Reset
 * restarts from the first frame.
 */
using System;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class BMSBufferSplitter : BMSBufferAction
    {
        private Byte[] _BmsData;

        public Byte WriteIndex { get; private set; }

        public Byte[] Data
        {
            get { return _BmsData; }
        }

        public Int32 TotalWriteBlocks { get; }

        internal bool LastPacketGenerated { get; private set; }

        internal BMSBufferSplitter(Byte deviceAddress, Byte address, byte[] data) :
            base(deviceAddress, address)
        {
            _BmsData = data;
            WriteIndex = 0;
            TotalWriteBlocks = 1;
            // Bytes beyond the first 5 need ceil(rest/7) more frames. For example, 12 bytes leave
            // a rest of 7 and give 2 frames, 13 bytes leave a rest of 8 and give 3, and up to 5
            // bytes stay at 1.
            Int32 restsize = _BmsData.Length - 5;
            if (restsize > 0)
            {
                TotalWriteBlocks += restsize / 7;
                if (restsize > ((TotalWriteBlocks - 1) * 7))
                    TotalWriteBlocks++;
            }
        }

        internal void Reset()
        {
            WriteIndex = 0;
            LastPacketGenerated = false;
        }

        internal CanSendMessages CreateNextWritePacket(out Boolean LastPacket)
        {
            LastPacket = false;
            Byte[] data = null;

            Int32 startPosition = 0;
            Int32 length = _BmsData.Length;
            if (startPosition + length > _BmsData.Length)
                length = _BmsData.Length - startPosition;

            if (WriteIndex == 0)
            {
                startPosition = 0;
                if ((startPosition + length) > _BmsData.Length)
                    length = _BmsData.Length - startPosition;
                if (length > 5)
                    length = 5;
                if (length < 0)
                    length = 0;
            }
            else
            {
                // Frame n after the first starts at 5 + (n-1)*7, so WriteIndex 2 starts at byte
                // 12, and the length is clipped to what remains and to 7.
                startPosition = ((WriteIndex - 1) * 7) + 5;
                if ((startPosition + length) > _BmsData.Length)
                    length = _BmsData.Length - startPosition;
                if (length > 7)
                    length = 7;
                if (length < 0)
                    length = 0;
            }

            data = new byte[length];
            Array.Copy(_BmsData, startPosition, data, 0, length);

            // The full payload length is passed on every call, but the builder writes it only into
            // frame 0. The chunks stay within its 5 and 7 byte limits, so it does not return null
            // here.
            CanSendMessages msg = CanMessages.CreateBMSWriteSBSRegisterMessage(DeviceAddress, Address, (byte)_BmsData.Length, WriteIndex, data);
            WriteIndex++;

            LastPacket = (TotalWriteBlocks == WriteIndex);
            LastPacketGenerated = LastPacket;
            return msg;
        }
    }
}
