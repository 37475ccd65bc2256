/*
 * Holds one channel's share of a device report. SetData copies the channel's indexed sums and
 * counts, plus the report's shared header values, into atomic fields, and the getters return them
 * after checking the owning ChannelDataArray. CalculateValues turns the sums and counts into
 * rounded voltages and currents and caches them until the next SetData. ChannelDataQueue reads the
 * raw sums and counts through the getters to build windowed totals. It calls Take when it queues a
 * point and Release when it drops one.
 */
using System;
using BelnoRo.Core.Atomics;
using BelnoRo.Core;
using BelnoRo.Core.Helpers;
using BelnoRo.Devices.BA1000.Communication;

namespace BelnoRo.Devices.BA1000.Channels
{
    internal class ChannelDataPoint
    {
        /// <summary>
        /// The array that owns this point. Take, Release and every getter's Validate call go to it,
        /// so both channel points of one array share its state.
        /// </summary>
        private readonly ChannelDataArray _parent;

        /// <summary>
        /// SetData sets this to false and CalculateValues sets it to true, so derived values are
        /// computed once per received report however often CalculateValues is called.
        /// </summary>
        private bool _calculatedValues;
        /// <summary>
        /// The arrival time is kept inside a DateTimeWrapper held by an AtomicObject and is read
        /// back through ReceivedTime.
        /// </summary>
        private readonly AtomicObject<DateTimeWrapper> _receivedTime = new AtomicObject<DateTimeWrapper>();
        /// <summary>
        /// Each sum below is paired with a count. CalculateValues and ChannelDataQueue divide a sum
        /// by its count to get a mean, and take the square root when the sum is of squares.
        /// </summary>
        private readonly AtomicUInt _averageChargeCurrentSum = new AtomicUInt();
        private readonly AtomicUInt _currentCount = new AtomicUInt();
        private readonly AtomicUInt _squareVoltageSum = new AtomicUInt();
        private readonly AtomicUInt _voltageCount = new AtomicUInt();
        private readonly AtomicUInt _dischargeRMSCurrentSum = new AtomicUInt();
        private readonly AtomicUInt _dischargeAVGCurrentSum = new AtomicUInt();
        private readonly AtomicUInt _dischargeRMSCurrentCount = new AtomicUInt();
        private readonly AtomicUInt _dischargeAVGCurrentCount = new AtomicUInt();
        /// <summary>
        /// The raw booster value is exposed as BoosterVoltage. ChannelDataQueue instead reads
        /// _boosterMilliVoltage and divides it by 1000.
        /// </summary>
        private readonly AtomicUInt _boosterVoltage = new AtomicUInt();
        private readonly AtomicUInt _voltLossCount = new AtomicUInt();
        private readonly AtomicUInt _voltLossSquareSum = new AtomicUInt();
        private readonly AtomicUShort _channelBitmask = new AtomicUShort();
        /// <summary>
        /// Holds the reference value exactly as stored from the report. AverageVRef converts it
        /// through FpConverter, while AnInGain and CalculateValues use the stored number directly.
        /// </summary>
        private readonly AtomicLong _averageVRef = new AtomicLong();
        private readonly AtomicByte _armTemperature = new AtomicByte();
        private readonly AtomicByte _boardTemperature = new AtomicByte();
        private readonly AtomicUInt _boosterMilliVoltage = new AtomicUInt();
        private readonly AtomicDouble _dacOutputCounts = new AtomicDouble();
        private readonly AtomicLong _dischargerLowVoltage = new AtomicLong();
        private readonly AtomicLong _dischargerHighVoltage = new AtomicLong();
        private readonly AtomicInt _ledDetect = new AtomicInt();

        /// <summary>
        /// These four come from the report header, not from a channel slot, so both points of an
        /// array hold equal values here. Channel 0's PacketCounter is the array's OrderCounter.
        /// </summary>
        private readonly AtomicByte _packetCounter = new AtomicByte();
        private readonly AtomicByte _usbRxBuffered = new AtomicByte();
        private readonly AtomicByte _usbTxBuffered = new AtomicByte();
        private readonly AtomicByte _resetCounter = new AtomicByte();

		internal ChannelDataPoint(ChannelDataArray parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Both calls go to the parent array, so taking or releasing either channel's point acts on
        /// the one ChannelDataArray that owns both.
        /// </summary>
        public void Take() { _parent.Take(); }
		public void Release() { _parent.Release(); }

        /// <summary>
        /// Clears the stored values. Validate(false) is called first, like the array's New and
        /// Delete, instead of the default check the getters use.
        /// </summary>
        internal void Reset()
        {
			_parent.Validate(false);

            _averageChargeCurrentSum.Reset();
            _currentCount.Reset();
            _squareVoltageSum.Reset();
            _voltageCount.Reset();
            _dischargeRMSCurrentSum.Reset();
            _dischargeAVGCurrentSum.Reset();
            _dischargeRMSCurrentCount.Reset();
            _dischargeAVGCurrentCount.Reset();
            _voltLossCount.Reset();
            _voltLossSquareSum.Reset();
            _boosterMilliVoltage.Reset();
            _dacOutputCounts.Reset();     
            _dischargerHighVoltage.Reset();
            _dischargerLowVoltage.Reset();
            _ledDetect.Reset();

            // The arrival time is replaced with a freshly constructed wrapper rather than reset in
            // place.
            _receivedTime.Set(new DateTimeWrapper());
            _channelBitmask.Reset();
            _averageVRef.Reset();
            _armTemperature.Reset();
            _boardTemperature.Reset();
            _resetCounter.Reset();
            _packetCounter.Reset();
            _usbRxBuffered.Reset();
            _usbTxBuffered.Reset();
		}

        /// <summary>
        /// Takes this channel's values and the shared header of a report; the results of
        /// CalculateValues are computed again for the new values.
        /// </summary>
        internal void SetData(ref DateTime receivedTime, ChannelReportPacket packet, int channel)
        {
            // Cleared first, so a later CalculateValues recomputes from these new values instead
            // of returning the previous report's results.
            _calculatedValues = false;
            _receivedTime.Set(new DateTimeWrapper(ref receivedTime));
            // Per-channel values are looked up by channel index and value kind.
            // ChannelDataArray.SetData passes 0 and 1 as the index.
            _averageChargeCurrentSum.Set(packet[channel, ChannelReportPacket.Value.AverageChargeCurrentSum]);
            _currentCount.Set(packet[channel, ChannelReportPacket.Value.CurrentCount]);
            _squareVoltageSum.Set(packet[channel, ChannelReportPacket.Value.SquareVoltageSum]);
            _voltageCount.Set(packet[channel, ChannelReportPacket.Value.VoltageCount]);
            _dischargeRMSCurrentSum.Set(packet[channel, ChannelReportPacket.Value.DischargeRMSCurrentSum]);
            _dischargeAVGCurrentSum.Set(packet[channel, ChannelReportPacket.Value.DischargeAVGCurrentSum]);
            _dischargeRMSCurrentCount.Set(packet[channel, ChannelReportPacket.Value.DischargeRMSCurrentCount]);
            _dischargeAVGCurrentCount.Set(packet[channel, ChannelReportPacket.Value.DischargeAVGCurrentCount]);
            _voltLossSquareSum.Set(packet[channel, ChannelReportPacket.Value.VoltLossSquareSum]);
            _voltLossCount.Set(packet[channel, ChannelReportPacket.Value.VoltLossCount]);
            _boosterVoltage.Set(packet[channel, ChannelReportPacket.Value.BoosterVoltage]);
            _boosterMilliVoltage.Set(packet[channel, ChannelReportPacket.Value.BoosterMilliVoltage]);
            // The bitmask and LED value are cast down to the field types. The remaining
            // per-channel values are stored through Set without a cast.
            _channelBitmask.Set((ushort)packet[channel, ChannelReportPacket.Value.ChannelBitmask]);
            _dacOutputCounts.Set(packet[channel, ChannelReportPacket.Value.DacOutputCounts]);
            _ledDetect.Set((int)packet[channel, ChannelReportPacket.Value.LedDetect]);

            // Header values belong to the whole report and are stored unchanged in every channel's
            // point.
            _averageVRef.Set(packet.AverageVRef);
            _dischargerLowVoltage.Set(packet.DischargerLowVoltage);
            _dischargerHighVoltage.Set(packet.DischargerHighVoltage);
            _armTemperature.Set(packet.ArmTemperature);
            _boardTemperature.Set(packet.BoardTemperature);
            _packetCounter.Set(packet.PacketCounter);
            _resetCounter.Set(packet.ResetCounter);
            // Stored in the _usb*Buffered fields but exposed as UsbRxFullCounter and
            // UsbTxFullCounter.
            _usbRxBuffered.Set(packet.UsbRxFullCounter);
            _usbTxBuffered.Set(packet.UsbTxFullCounter);
        }

        public DateTime ReceivedTime
        {
            get
            {
                // Every getter checks the owning array with Validate's default argument before it
                // reads its field.
                _parent.Validate();
                return _receivedTime.Value.Value;
            }
        }

        public uint AverageChargeCurrentSum
        {
            get
            {
                _parent.Validate();
                return _averageChargeCurrentSum;
            }
        }

        public uint CurrentCount
        {
            get
            {
                _parent.Validate();
                return _currentCount;
            }
        }

        public uint SquareVoltageSum
        {
            get
            {
                _parent.Validate();
                return _squareVoltageSum;
            }
        }

        public uint VoltageCount
        {
            get
            {
                _parent.Validate();
                return _voltageCount;
            }
        }

        public uint DischargeRMSCurrentSum
        {
            get
            {
                _parent.Validate();
                return _dischargeRMSCurrentSum;
            }
        }

        public uint DischargeAVGCurrentSum
        {
            get
            {
                _parent.Validate();
                return _dischargeAVGCurrentSum;
            }
        }

        public uint DischargeRMSCurrentCount
        {
            get
            {
                _parent.Validate();
                return _dischargeRMSCurrentCount;
            }
        }

        public uint DischargeAVGCurrentCount
        {
            get
            {
                _parent.Validate();
                return _dischargeAVGCurrentCount;
            }
        }

        public uint VoltLossSquareSum
        {
            get
            {
                _parent.Validate();
                return _voltLossSquareSum;
            }
        }

        public uint VoltLossCount
        {
            get
            {
                _parent.Validate();
                return _voltLossCount;
            }
        }

        public ushort ChannelBitmask
        {
            get
            {
                _parent.Validate();
                return _channelBitmask;
            }
        }

        public double AverageVRef
        {
            get
            {
                _parent.Validate();
                // The stored long is converted by FpConverter.FromFixedPoint, with 15 passed as
                // the second argument.
                return FpConverter.FromFixedPoint(_averageVRef.Value, 15);
            }
        }

        public byte ArmTemperature
        {
            get
            {
                _parent.Validate();
                return _armTemperature;
            }
        }

        public byte BoardTemperature
        {
            get
            {
                _parent.Validate();
                return _boardTemperature;
            }
        }

        public uint BoosterMilliVoltage
        {
            get
            {
                _parent.Validate();
                return _boosterMilliVoltage;
            }
        }

        internal double DacOutputCounts
        {
            get
            {
                _parent.Validate();
                return _dacOutputCounts;
            }
        }

        public byte PacketCounter
        {
            get
            {
                _parent.Validate();
                return _packetCounter;
            }
        }

        public byte UsbRxFullCounter
        {
            get
            {
                _parent.Validate();
                return _usbRxBuffered;
            }
        }

        public byte UsbTxFullCounter
        {
            get
            {
                _parent.Validate();
                return _usbTxBuffered;
            }
        }

        public byte ResetCounter
        {
            get
            {
                _parent.Validate();
                return _resetCounter;
            }
        }

        /// <summary>
        /// Computed on each read from the stored reference value. Unlike the other getters, it
        /// makes no Validate call. CalculateValues multiplies the three current results by it.
        /// </summary>
        public double AnInGain => 3103.030303030303 / _averageVRef;

        /// <summary>
        /// Derives rounded physical values from the stored sums and returns at once if this report
        /// has already been processed. Each result is 0 when its count is 0, so an empty interval
        /// never divides by zero.
        /// </summary>
        internal void CalculateValues(Device device)
        {
            if (_calculatedValues)
            {
                return;
            }
            _calculatedValues = true;

            // Voltages are the root mean square of the samples. For example, a square sum of 400
            // over a count of 4 gives sqrt(100) = 10 counts, which is then converted against
            // _averageVRef and rounded to three decimals.
            VoltageUnload = (_voltageCount > 0) ? Math.Round(Device.ConvertCountsToVoltage(Math.Sqrt(_squareVoltageSum / (double)_voltageCount), _averageVRef), 3) : 0;
            VoltLoss = (_voltLossCount > 0) ? Math.Round(Device.ConvertCountsToVoltage(Math.Sqrt(_voltLossSquareSum / (double)_voltLossCount), _averageVRef), 3) : 0;

            // Charge and average discharge currents use the plain mean sum/count, while the RMS
            // current takes the square root of the mean. The discharge conversion is called on the
            // device instance, the others statically on Device.
            ChargeCurrent = (_currentCount > 0) ? Math.Round(Device.ConvertCountsToChargeCurrent(_averageChargeCurrentSum / (double)_currentCount) * AnInGain, 3) : 0;
            DischargeCurrentAVG = (_dischargeAVGCurrentCount > 0) ? Math.Round(device.ConvertCountsToDischargeCurrent(_dischargeAVGCurrentSum / (double)_dischargeAVGCurrentCount) * AnInGain, 3) : 0;
            DischargeCurrentRMS = (_dischargeRMSCurrentCount > 0) ? Math.Round(device.ConvertCountsToDischargeCurrent(Math.Sqrt(_dischargeRMSCurrentSum / (double)_dischargeRMSCurrentCount)) * AnInGain, 3) : 0;

            // The DAC output has no count to divide by and is converted directly from its stored
            // counts.
            DacOutputVoltage = Math.Round(Device.ConvertCountsToVoltage(_dacOutputCounts, _averageVRef), 3);
        }

        /// <summary>
        /// Prints the last CalculateValues results, which stay 0 until it has run. ToString never
        /// computes them itself.
        /// </summary>
        public override string ToString()
        {
            return Utils.Format("ChannelDataPoint: vBat: {0:0.000} [V]  vLoss: {1:0.000} [V]  iCharge: {2:0.000} [A]  iDischargeAVG: {3:0.000} [A]  iDischargeRMS: {4:0.000} [A] (counts: {5})",
                VoltageUnload, VoltLoss, ChargeCurrent, DischargeCurrentAVG, DischargeCurrentRMS, _currentCount);
        }

		/// <summary>
		/// Only CalculateValues sets these. SetData leaves them holding the previous report's
		/// results until CalculateValues runs again.
		/// </summary>
		internal double VoltageUnload { get; private set; }
        internal double VoltLoss { get; private set; }
        internal double ChargeCurrent { get; private set; }
        internal double DischargeCurrentAVG { get; private set; }
        internal double DischargeCurrentRMS{ get; private set; }
        internal double DacOutputVoltage { get; private set; }

        /// <summary>
        /// These raw header values go to ChannelDataQueue, which averages them over its window and
        /// converts them there.
        /// </summary>
        internal long DischargerLowVoltage
        {
            get
            {
                _parent.Validate();
                return _dischargerLowVoltage;
            }
        }

	    internal long DischargerHighVoltage
	    {
		    get
		    {
			    _parent.Validate();
			    return _dischargerHighVoltage;
		    }
	    }

        internal uint BoosterVoltage
        {
            get
            {
                _parent.Validate();
                return _boosterVoltage;
            }
        }

        internal int LedDetect
        {
            get
            {
                _parent.Validate();
                return _ledDetect;
            }
        }
    }
}
