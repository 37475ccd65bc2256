/*
 * Bundles the two channel points of one device report into one pooled object. SetData fills each
 * point from the same packet using its channel index, and OrderCounter ranks arrays by channel 0's
 * packet counter.
 */
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Queue;
using BelnoRo.Devices.BA1000.Communication;
using BelnoRo.Core;
using System;

namespace BelnoRo.Devices.BA1000.Channels
{
    internal class ChannelDataArray : APoolable, IOrderedObject
    {
		private readonly ChannelDataPoint[] _channels = new ChannelDataPoint[2];

		public ChannelDataArray()
		{
			for (int channelIndex = 0; channelIndex < _channels.Length; channelIndex++)
			{
				// Each point keeps this array as its parent, so taking, releasing or validating a
				// point acts on the whole array.
				_channels[channelIndex] = new ChannelDataPoint(this);
			}
		}

        public int OrderCounter => _channels[0].PacketCounter;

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

        /// <summary>
        /// Forwards to the base check. Getters here and in ChannelDataPoint use the default true,
        /// while New, Delete and ChannelDataPoint.Reset pass false.
        /// </summary>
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
            // Shows channel 0's arrival time as whole milliseconds counted from DateTime's zero
            // point.
            return Utils.Format("{0}: {1}", GetType(), _channels[0].ReceivedTime.Ticks / TimeSpan.TicksPerMillisecond);
        }
    }
}
