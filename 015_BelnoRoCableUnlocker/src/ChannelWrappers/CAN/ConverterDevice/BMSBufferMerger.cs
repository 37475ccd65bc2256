/*
 * Reassembles one multi-frame register read from received CAN frames, each tagged with a read
 * index. ProcessPacket stores every frame by index and rebuilds Data from the frames seen so far.
 * It resets the count if an index is missing, and on frame 0 it recomputes the expected block
 * count from the length byte in the data. It returns true once as many frames as TotalReadBlocks
 * have been accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class BMSBufferMerger : BMSBufferAction
    {
        public int ReadIndex { get; private set; }
        private readonly Dictionary<int, FENRETOCanReceivedMessage> _recvMessage;

        /// <summary>
        /// Gets the total number of read blocks.
        /// </summary>
        public UInt32 TotalReadBlocks { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the channel should read a PEC byte.
        /// </summary>
        public bool ReadPEC { get; }

        public Byte Length { get; }

        internal BMSBufferMerger(Byte deviceAddress, Byte address, Byte length, bool readPec)
            : base(deviceAddress, address)
        {
            // Calulate the amount of packet blocks to read
            UpdateTotalReadBlocks(length);

            Length = length;
            ReadPEC = readPec;
            _recvMessage = new Dictionary<int, FENRETOCanReceivedMessage>();
            Reset();
        }

        private void UpdateTotalReadBlocks(byte length)
        {
            // This is ceiling division into 7-byte blocks: length 14 gives 2, while length 15
            // gives 2 and then 3.
            TotalReadBlocks = (UInt32)(length / 7);

            if (length > (TotalReadBlocks * 7))
                TotalReadBlocks++;
        }

        internal bool ProcessPacket(FENRETOCanReceivedMessage msg)
        {
            // A repeated index replaces the earlier frame.
            if (_recvMessage.ContainsKey((int)msg.BMS_DataReadIndex) == true)
                _recvMessage[(int)msg.BMS_DataReadIndex] = msg;
            else
                _recvMessage.Add((int)msg.BMS_DataReadIndex, msg);

            if (IsBufferCorrupt() == true)
            {
                // Only ReadIndex goes back to zero, and the stored frames stay in the dictionary.
                Reset();
                return false;
            }

            int Log = 0;

            if (ReadPEC == true)
                Log = 1;

            // The first byte of frame 0 is the payload count, plus one for that byte and one more
            // with PEC. For example, 20 with PEC gives 22 bytes, which is 4 blocks.
            if (msg.BMS_DataReadIndex == 0 && TotalReadBlocks > 1)
                UpdateTotalReadBlocks((byte)((msg.BMS_Data[0] + 1 + Log)));

            return (++ReadIndex >= (long)TotalReadBlocks);
        }

        private bool IsBufferCorrupt()
        {
            List<Byte> databuffer = new List<byte>();

            for (int index = 0; index <= ReadIndex; index++)
            {
                if (_recvMessage.ContainsKey(index) == true)
                {
                    // Only BMS_DataLength bytes of each frame are used, and Data is zero-padded up
                    // to Length while fewer bytes have arrived.
                    byte[] Localdata = _recvMessage[index].BMS_Data.Take(_recvMessage[index].BMS_DataLength).ToArray();
                    databuffer.AddRange(Localdata);
                }
            }

            byte[] messageData = databuffer.ToArray();
            if (Length > messageData.Length)
                Array.Resize(ref messageData, Length);

            Data = messageData;

            // Any gap between index 0 and the current ReadIndex marks the buffer corrupt.
            for (int index = (int)ReadIndex; index >= 0; index--)
            {
                if (_recvMessage.ContainsKey(index) == false)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the data the buffer was reading.
        /// </summary>
        public Byte[] Data
        {
            get;
            private set;
        }

        internal void Reset()
        {
            ReadIndex = 0;
        }
    }
}
