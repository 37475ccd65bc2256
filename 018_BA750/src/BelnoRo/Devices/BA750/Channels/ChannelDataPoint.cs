/*
 * Holds one channel's share of a device report in atomic fields and turns the raw sample sums into
 * physical values. The owning array fills it through SetData and clears it through Reset. Each
 * getter asks that array to validate before reading, and Take and Release are forwarded to it, so
 * both points of a report share one pooled lifetime. Sums and counts are kept apart so a consumer
 * can pool several reports before dividing, while CalculateValues divides this report alone and
 * caches the results in the internal double properties.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Helpers;
using BelnoRo.Devices.BA750.Communication;

namespace BelnoRo.Devices.BA750.Channels
{
    internal class ChannelDataPoint
    {
        /// <summary>
        /// Owner shared with the sibling point; validation and Take/Release calls go to it.
        /// </summary>
        private readonly ChannelDataArray _parent;
        /// <summary>
        /// Set by the first CalculateValues call; later calls on this object return without
        /// recomputing.
        /// </summary>
        private bool _calculatedValues;

        private readonly AtomicObject<DateTimeWrapper> _receivedTime = new AtomicObject<DateTimeWrapper>();
        /// <summary>
        /// Sum of charge current samples in counts; dividing by _currentCount gives the mean.
        /// </summary>
        private readonly AtomicUInt _averageChargeCurrentSum = new AtomicUInt();
        private readonly AtomicUInt _currentCount = new AtomicUInt();
        /// <summary>
        /// Sum of squared voltage samples; dividing by _voltageCount and taking the square root
        /// gives an RMS value in counts.
        /// </summary>
        private readonly AtomicUInt _squareVoltageSum = new AtomicUInt();
        private readonly AtomicUInt _voltageCount = new AtomicUInt();

        /// <summary>
        /// These discharge sums and counts, and the voltage-loss pair below, hold zero unless this
        /// channel was the report's discharge channel.
        /// </summary>
        private readonly AtomicUInt _dischargeRMSCurrentSum = new AtomicUInt();
        private readonly AtomicUInt _dischargeAVGCurrentSum = new AtomicUInt();
        private readonly AtomicUInt _dischargeRMSCurrentCount = new AtomicUInt();
        private readonly AtomicUInt _dischargeAVGCurrentCount = new AtomicUInt();
        private readonly AtomicUInt _boosterVoltage = new AtomicUInt();
        private readonly AtomicUInt _voltLossCount = new AtomicUInt();
        private readonly AtomicUInt _voltLossSquareSum = new AtomicUInt();
        private readonly AtomicUShort _channelBitmask = new AtomicUShort();
        /// <summary>
        /// Raw fixed-point reference. AverageVRef converts it through FpConverter, while AnInGain
        /// divides by the unconverted value.
        /// </summary>
        private readonly AtomicLong _averageVRef = new AtomicLong();
        private readonly AtomicByte _armTemperature = new AtomicByte();
        private readonly AtomicByte _boardTemperature = new AtomicByte();

        private readonly AtomicUInt _boosterMilliVoltage = new AtomicUInt();

        private readonly AtomicDouble _dacOutputCounts = new AtomicDouble();

        private readonly AtomicLong _dischargerLowVoltage = new AtomicLong();
        private readonly AtomicLong _dischargerHighVoltage = new AtomicLong();
        private readonly AtomicInt _ledDetect = new AtomicInt();

        private readonly AtomicByte _packetCounter = new AtomicByte();
        private readonly AtomicByte _usbRxBuffered = new AtomicByte();
        private readonly AtomicByte _usbTxBuffered = new AtomicByte();
        private readonly AtomicByte _resetCounter = new AtomicByte();
        internal ChannelDataPoint(ChannelDataArray parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Take and Release act on the owning array, so holding one point also keeps its sibling
        /// alive.
        /// </summary>
        public void Take()
        {
            _parent.Take();
        }

        public void Release()
        {
            _parent.Release();
        }

        internal void Reset()
        {
            // Calls validation with mustBeValid false, as the array's New and Delete hooks do,
            // before zeroing every field.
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

            // The time lives behind an atomic object reference, so it is replaced with a default
            // wrapper instead of being reset in place.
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
        /// Takes this point's share of a channel report: its own voltage, charge current, LED and
        /// IO slice, the shared reference, temperatures, rails and counters, and the discharge sums
        /// only when the report names this channel as the one the discharger works on.
        /// </summary>
        internal void SetData(ref DateTime receivedTime, ChannelReportPacket packet, int index)
        {
            // Only the slice is chosen by index. Counters, temperatures, reference and rails come
            // from the packet as a whole and are identical in both points.
            var slice = packet.Channels[index];
            var discharging = packet.DischargeChannel == index;

            _receivedTime.Set(new DateTimeWrapper(ref receivedTime));
            _averageChargeCurrentSum.Set(slice.ChargeCurrentSum);
            _currentCount.Set(packet.CurrentCount);
            _squareVoltageSum.Set(slice.SquareVoltageSum);
            _voltageCount.Set(packet.VoltageCount);
            // Example: with DischargeChannel 1, point 0 stores zero for all six discharge and loss
            // values and point 1 stores the packet's sums. Any average taken over point 0 alone
            // then sees a zero count and yields 0.
            _dischargeRMSCurrentSum.Set(discharging ? packet.DischargeRmsSquareSum : 0u);
            _dischargeRMSCurrentCount.Set(discharging ? packet.DischargeRmsCount : 0u);
            _dischargeAVGCurrentSum.Set(discharging ? packet.DischargeAvgSum : 0u);
            _dischargeAVGCurrentCount.Set(discharging ? packet.DischargeAvgCount : 0u);
            _voltLossSquareSum.Set(discharging ? packet.VoltLossSquareSum : 0u);
            _voltLossCount.Set(discharging ? packet.VoltLossCount : 0u);
            _channelBitmask.Set(slice.Bitmask);
            _ledDetect.Set(slice.LedDetect);
            _averageVRef.Set(packet.AverageVRef);
            _armTemperature.Set(packet.ArmTemperature);
            _boardTemperature.Set(packet.BoardTemperature);
            _boosterMilliVoltage.Set(packet.BoosterMilliVoltage);
            _dacOutputCounts.Set(packet.DacOutputCounts);
            _dischargerLowVoltage.Set(packet.DischargerLowVoltage);
            _dischargerHighVoltage.Set(packet.DischargerHighVoltage);
            _packetCounter.Set(packet.PacketCounter);
            _resetCounter.Set(packet.ResetCounter);
            _usbRxBuffered.Set(packet.UsbRxFullCounter);
            _usbTxBuffered.Set(packet.UsbTxFullCounter);
        }
        public DateTime ReceivedTime
        {
            get
            {
                // Validates with the default mustBeValid of true; the other getters do the same
                // before their atomic field converts to the returned primitive.
                _parent.Validate();
                // The first Value reads the atomic reference, and the second unwraps the DateTime.
                return (_receivedTime).Value.Value;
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
                // The stored reference is fixed-point, and FpConverter turns it into a double with
                // 15 as its second argument.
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

        /// <summary>
        /// Same value in both points of a report; ChannelDataArray orders reports by point 0's
        /// copy.
        /// </summary>
        public byte PacketCounter
        {
            get
            {
                _parent.Validate();
                return _packetCounter;
            }
        }

        /// <summary>
        /// Backed by _usbRxBuffered, which SetData fills from the packet's UsbRxFullCounter.
        /// </summary>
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

        public double AnInGain
        {
            // Divides by the raw long stored reference, not by the converted AverageVRef.
            get { return 3103.030303030303/(long) _averageVRef; }
        }

        /// <summary>
        /// Turns this report's sums into rounded physical values using this report's own reference.
        /// Voltages and the RMS discharge current take the square root of the mean square, while
        /// charge and average discharge currents take the plain mean. A zero count gives 0 instead
        /// of a division. Example: _squareVoltageSum 400 over _voltageCount 4 gives sqrt(100) = 10
        /// counts, which ConvertCountsToVoltage scales with _averageVRef and Math.Round cuts to
        /// three decimals.
        /// </summary>
        internal void CalculateValues(Device device)
        {
            // Only the first call computes; the device passed to later calls is not used.
            if (_calculatedValues)
            {
                return;
            }
            _calculatedValues = true;


            VoltageUnload = _voltageCount > 0 ? 
                Math.Round(
                    Device.ConvertCountsToVoltage(Math.Sqrt(_squareVoltageSum / (double)_voltageCount), _averageVRef),  
                    3) 
                : 0;
            VoltLoss = _voltLossCount > 0 ?
                Math.Round(
                    Device.ConvertCountsToVoltage(Math.Sqrt(_voltLossSquareSum / (double)_voltLossCount), _averageVRef),  
                    3)
                : 0;
            // Charge current uses the static Device conversion and is then multiplied by AnInGain,
            // while both discharge currents use the passed device instance.
            ChargeCurrent = _currentCount > 0 ?
                Math.Round(
                    Device.ConvertCountsToChargeCurrent(_averageChargeCurrentSum/(double)_currentCount) * AnInGain,  
                    3)
                : 0;
            DischargeCurrentAVG = _dischargeAVGCurrentCount > 0 ?
                Math.Round(
                    device.ConvertCountsToDischargeCurrent(_dischargeAVGCurrentSum/(double)_dischargeAVGCurrentCount) * AnInGain,  
                    3)
                : 0;
            DischargeCurrentRMS = _dischargeRMSCurrentCount > 0 ?
                Math.Round(
                    device.ConvertCountsToDischargeCurrent(Math.Sqrt(_dischargeRMSCurrentSum/(double)_dischargeRMSCurrentCount)) * AnInGain,  
                    3)
                : 0;
            // The DAC output is one value per report, so it is converted directly without a count
            // check.
            DacOutputVoltage = Math.Round(Device.ConvertCountsToVoltage(_dacOutputCounts, _averageVRef), 3);
        }

        public override string ToString()
        {
            // Prints the cached calculated values, so it shows zeros until CalculateValues has
            // run.
            return Utils.Format("ChannelDataPoint: vBat: {0:0.000} [V]  vLoss: {1:0.000} [V]  iCharge: {2:0.000} [A]  iDischargeAVG: {3:0.000} [A]  iDischargeRMS: {4:0.000} [A] (counts: {5})", 
                VoltageUnload, 
                VoltLoss, 
                ChargeCurrent,
                DischargeCurrentAVG,
                DischargeCurrentRMS,
                _currentCount);
        }

        /// <summary>
        /// The six calculated values below stay 0 until CalculateValues runs, and reading them does
        /// not go through parent validation.
        /// </summary>
        internal double VoltageUnload { get; private set; }

        internal double VoltLoss { get; private set; }

        internal double ChargeCurrent { get; private set; }

        internal double DischargeCurrentAVG { get; private set; }

        internal double DischargeCurrentRMS { get; private set; }

        internal double DacOutputVoltage { get; private set; }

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
