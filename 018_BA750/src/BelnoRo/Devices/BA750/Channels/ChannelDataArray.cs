/*
 * Pairs two per-channel data points inside one pooled object, so a single channel report fills
 * both channels at once and the pair is handed around as one unit. SetData passes the report to
 * each point with its index, getters and pool hooks go through the base validation, and the
 * ordering key comes from channel 0's packet counter.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Queue;
using BelnoRo.Devices.BA750.Communication;

namespace BelnoRo.Devices.BA750.Channels
{
    internal class ChannelDataArray : APoolable, IOrderedObject
    {
        private readonly ChannelDataPoint[] _channels = new ChannelDataPoint[2];

        public ChannelDataArray()
        {
            for (int i = 0; i < _channels.Length; i++)
            {
                _channels[i] = new ChannelDataPoint(this);
            }
        }

        /// <summary>
        /// Both points store the same packet counter, so channel 0 stands for the pair; the value
        /// is a byte and wraps after 255.
        /// </summary>
        public int OrderCounter
        {
            get
            { 
                return _channels[0].PacketCounter; 
            }
        }

        public void SetData(ref DateTime receivedTime, ChannelReportPacket usbInput)
        {
            for (int i = 0; i < _channels.Length; i++)
            {
                _channels[i].SetData(ref receivedTime, usbInput, i);
            }
        }

        public ChannelDataPoint[] Channels
        {
            get
            {
                Validate(); 
                return _channels;
            }
        }

        public new void Validate(bool mustBeValid = true)
        {
            base.Validate(mustBeValid);
        }

        public override void New()
        {
            Validate(false);
        }

        public override void Delete()
        {
            Validate(false);
        }

        public override string ToString()
        {
            return Utils.Format("{0}: {1}", GetType(), _channels[0].ReceivedTime.Ticks/TimeSpan.TicksPerMillisecond);
        }
    }
}
