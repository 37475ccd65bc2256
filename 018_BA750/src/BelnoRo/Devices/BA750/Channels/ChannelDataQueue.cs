/*
 * Keeps a sliding time window of channel data points with running sums of their raw sample sums
 * and counts. Each new point costs one addition, a few evictions and one recomputation of the
 * averaged battery voltages, currents, impedance and discharger rails. AddDataPoint takes a
 * reference on each point it queues and releases it when the point leaves the window. Calibration
 * and charger settings made beforehand scale the results. Once more than UpdateIntervalMS of
 * sample time has built up since the last notification, UpdateIntervalPassed is raised with this
 * queue.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Devices.BA750.Channels
{
    internal class ChannelDataQueue: IChannelData
    {
        /// <summary>
        /// Used only in the integrated-charger scaling of the charge current.
        /// </summary>
        private const double InternalBatteryChargerYield = 0.94;
        /// <summary>
        /// Used only to size the queue's initial capacity.
        /// </summary>
        private const int AveragePacketsPerSecond = 300;
        private const int RoundingDigits = 3;
        /// <summary>
        /// Points inside the window, oldest first; each is held through Take until it is evicted.
        /// </summary>
        private readonly Queue<ChannelDataPoint> _periodDataQueue;
        internal event Action<ChannelDataQueue> UpdateIntervalPassed;
        private readonly string _name;
        private readonly Device _device;
        /// <summary>
        /// Running totals over the queued points. Each total grows when a point is added and
        /// shrinks by the same field when that point is evicted, so it matches the sum over the
        /// queue.
        /// </summary>
        private long _avgChargeCurrentTotal;
        private long _nCurrentCountTotal;
        private long _sqVoltageTotal;
        private long _nVoltCountTotal;
        private long _sqDischargeRMSCurrentTotal;
        private long _nDischargeRMSCurrentCountTotal;
        private long _nDischargeAVRCurrentTotal;
        private long _nDischargeAVRCurrentCountTotal;
        private long _sqDischargeVoltLossTotal;
        private long _nDischargeVoltLossCountTotal;
        /// <summary>
        /// Sum of converted AverageVRef values over the window; _nVRefCount counts the same points.
        /// </summary>
        private double _sumVRefTotal;
        private double _dacOutputTotal;
        private double _nVRefCount;
        private double _sumInverterLowV;
        private double _sumInverterHighV;
        private double _sumLedDetect;
        private double _nDeviceCounters;
        private double _batDischargeRMSCurrent;
        /// <summary>
        /// TicksPassed value when the event last fired, used to measure sample time since then.
        /// </summary>
        private ulong _lastEventFired;
        /// <summary>
        /// Set when a positive adapter output voltage is given; it enables the charge current
        /// scaling in AddDataPoint.
        /// </summary>
        private bool _batteryHasIntegradedCharger;
        private double _adapterOutputVoltage;

        internal ChannelDataQueue(int periodMS, Device device)
            : this(periodMS, periodMS, null, device)
        {
        }

        internal ChannelDataQueue(int periodMS, string name, Device device)
            : this(periodMS, periodMS, name, device)
        {
        }

        /// <summary>
        /// The constructor throws if updateIntervalMS exceeds periodMS. Example: periodMS 2000
        /// gives an initial queue capacity of 2000 / 1000 * 300 = 600 points.
        /// </summary>
        internal ChannelDataQueue(int periodMS, int updateIntervalMS, string name, Device device)
        {
            // The correction factors stay neutral until SetCalibrationData is called.
            VoltageCorrectionFactor = 1.0;
            DischargeCurrentCorrectionFactor = 1.0; 
            ChargeCurrentCorrectionFactor = 1.0;
            if (updateIntervalMS > periodMS)
            {
                throw new ArgumentException("updateIntervalMS must be smaller or equal to periodMS");
            }
            DataPeriodMS = periodMS;
            UpdateIntervalMS = updateIntervalMS;
            _name = name;
            _device = device;
            _periodDataQueue = new Queue<ChannelDataPoint>((int)(periodMS / 1000.0 * AveragePacketsPerSecond));
            Clear();
        }

        internal void SetCalibrationData(Channel channel, ICalibrationData calibrationData)
        {
            // The discharge factor is read without a channel, while the voltage and charge factors
            // are looked up for the given channel.
            DischargeCurrentCorrectionFactor = calibrationData.DischargeCurrentFactor;
            VoltageCorrectionFactor = calibrationData.GetVoltageFactor(channel);
            ChargeCurrentCorrectionFactor = calibrationData.GetChargeCurrentFactor(channel);
        }

        internal void SetChargeCurrentCorrection(double adapterOutputVoltage)
        {
            // A zero or negative voltage turns the scaling off.
            _batteryHasIntegradedCharger = adapterOutputVoltage > 0;
            _adapterOutputVoltage = adapterOutputVoltage;
        }

        private DateTime _lastPointTime = DateTime.UtcNow;

        /// <summary>
        /// Empties the window, zeroes every running total and published value, and sets both gains
        /// back to 1.0. TicksPassed and the last-event marker keep their values.
        /// </summary>
        internal void Clear()
        {
            _periodDataQueue.Clear();

            _avgChargeCurrentTotal = 0;
            _nCurrentCountTotal = 0;
            _sqVoltageTotal = 0;
            _nVoltCountTotal = 0;
            _sqDischargeRMSCurrentTotal = 0;
            _nDischargeRMSCurrentCountTotal = 0;
            _nDischargeAVRCurrentTotal = 0;
            _nDischargeAVRCurrentCountTotal = 0;
            _sqDischargeVoltLossTotal = 0;
            _nDischargeVoltLossCountTotal = 0;
            _sumVRefTotal = 0;
            _nVRefCount = 0;
            _nDeviceCounters = 0;
            VRefCounts = 0;
            Vdda = 0;
            _dacOutputTotal = 0;

            DacOutputVoltage = 0.0;
            BatChargeCurrent = 0.0;
            BatVoltUnload = 0.0;
            BatVoltLoad = 0.0;
            BatDischargeVoltLoss = 0.0;
            _batDischargeRMSCurrent = 0.0;
            BatDischargeCurrent = 0.0;
            BatImpedance = 0.0;
            BoosterVoltage = 0.0;
            DacOutputVoltage = 0.0;
            SampleRate = 0;
            _sumInverterLowV = 0;
            _sumInverterHighV = 0;
            _sumLedDetect = 0;
            DischargerLowVoltage = 0;
            DischargerHighVoltage = 0;
            AnInGain = 1.0;
            AnOutGain = 1.0;
            LedDetect = 0;
        }

        public double VRefCounts { get; private set; }

        public double Vdda { get; private set; }

        public double AnInGain { get; private set; }

        public double AnOutGain { get; private set; }

        internal double VoltageCorrectionFactor { get; private set; }

        internal double DischargeCurrentCorrectionFactor { get; private set; }

        internal double ChargeCurrentCorrectionFactor { get; private set; }

        internal int DataPeriodMS { get; set; }

        internal int UpdateIntervalMS { get; set; }

        public double BatChargeCurrent { get; private set; }

        public double BatVoltUnload { get; private set; }

        public double BatVoltLoad { get; private set; }

        public double BatDischargeVoltLoss { get; private set; }

        public double BatImpedance { get; private set; }

        public double BatDischargeCurrent { get; private set; }

        public double BoosterVoltage { get; private set; }

        public double DacOutputVoltage { get; private set; }

        public double DacOutputCounts { get; private set; }

        public double DischargerLowVoltage { get; private set; }

        public double DischargerHighVoltage { get; private set; }

        internal double LedDetect { get; private set; }

        /// <summary>
        /// Loaded voltage times average discharge current, as computed by the last AddDataPoint.
        /// </summary>
        internal double DischargePower
        {
            get
            {
                return BatVoltLoad*BatDischargeCurrent;
            } 
        }

        internal double ChargePower
        {
            get
            {
                return BatVoltUnload*BatChargeCurrent;
            }
        }

        /// <summary>
        /// 10 ticks = 1 millisecond
        /// </summary>
        public UInt64 TicksPassed { get; private set; }

        /// <summary>
        /// Converts the sample-count time to milliseconds using the ten-to-one ratio.
        /// </summary>
        public UInt64 MilliSecondPassed
        {
            get
            {
                return TicksPassed/10U;
            }
        }

        /// <summary>
        /// Discharge RMS sample count in the window, scaled to a per-second rate; it only changes
        /// when the event fires.
        /// </summary>
        public Int64 SampleRate { get; private set; }

        /// <summary>
        /// Add a data point to the average calculation
        /// </summary>
        internal void AddDataPoint(ChannelDataPoint dataPoint, bool trace)
        {
            // Holds the point for as long as it stays queued; the matching Release runs when it is
            // evicted.
            dataPoint.Take();
            
            double volt = 0, total = 0;
            if (trace && _nVoltCountTotal > 0)
            {
                volt = 0;
                total = 0;
                if (dataPoint.VoltageCount > 0)
                {
                    volt = Device.ConvertCountsToBatteryVoltage(Math.Sqrt(dataPoint.SquareVoltageSum / (double)dataPoint.VoltageCount)) * VoltageCorrectionFactor * dataPoint.AnInGain;
                    total = (dataPoint.SquareVoltageSum / (double)dataPoint.VoltageCount);
                }
            }
            // Time advances by the point's current sample count, not by the wall clock, and the
            // update interval is measured the same way.
            TicksPassed += dataPoint.CurrentCount;
            _avgChargeCurrentTotal += dataPoint.AverageChargeCurrentSum;
            _nCurrentCountTotal += dataPoint.CurrentCount;
            _sqVoltageTotal += dataPoint.SquareVoltageSum;
            _nVoltCountTotal += dataPoint.VoltageCount;
            _sqDischargeRMSCurrentTotal += dataPoint.DischargeRMSCurrentSum;
            _nDischargeRMSCurrentCountTotal += dataPoint.DischargeRMSCurrentCount;
            _nDischargeAVRCurrentTotal += dataPoint.DischargeAVGCurrentSum;
            _nDischargeAVRCurrentCountTotal += dataPoint.DischargeAVGCurrentCount;
            _sqDischargeVoltLossTotal += dataPoint.VoltLossSquareSum;
            _nDischargeVoltLossCountTotal += dataPoint.VoltLossCount;

            _sumInverterLowV += dataPoint.DischargerLowVoltage;
            _sumInverterHighV += dataPoint.DischargerHighVoltage;
            _sumLedDetect += dataPoint.LedDetect;
            BoosterVoltage = dataPoint.BoosterMilliVoltage/1000.0;

            _dacOutputTotal += dataPoint.DacOutputCounts;
            // These counters are raised before eviction, and the new point is not yet queued, so
            // they are at least 1 when the averages below divide by them.
            _nDeviceCounters++;

            _sumVRefTotal += dataPoint.AverageVRef;
            _nVRefCount ++;

            // Build a sliding window of data points that represent a calculation period
            // Keep the data points in a queue, and delete the oldest one when the queue exceeds timespan of calculation period
            while ((_periodDataQueue.Count > 0) && (dataPoint.ReceivedTime.Subtract(_periodDataQueue.Peek().ReceivedTime).TotalMilliseconds > DataPeriodMS))
            {
                // Eviction measures age against the new point's time. Example: with DataPeriodMS
                // 1000, a queued point received 1001 ms earlier is removed, and one received
                // exactly 1000 ms earlier stays.
                ChannelDataPoint channelDataPoint = _periodDataQueue.Dequeue();

                _avgChargeCurrentTotal -= channelDataPoint.AverageChargeCurrentSum;
                _nCurrentCountTotal -= channelDataPoint.CurrentCount;

                _sqVoltageTotal -= channelDataPoint.SquareVoltageSum;
                _nVoltCountTotal -= channelDataPoint.VoltageCount;

                _sqDischargeRMSCurrentTotal -= channelDataPoint.DischargeRMSCurrentSum;
                _nDischargeRMSCurrentCountTotal -= channelDataPoint.DischargeRMSCurrentCount;

                _nDischargeAVRCurrentTotal -= channelDataPoint.DischargeAVGCurrentSum;
                _nDischargeAVRCurrentCountTotal -= channelDataPoint.DischargeAVGCurrentCount;

                _sqDischargeVoltLossTotal -= channelDataPoint.VoltLossSquareSum;
                _nDischargeVoltLossCountTotal -= channelDataPoint.VoltLossCount;

                _dacOutputTotal -= channelDataPoint.DacOutputCounts;
                _sumInverterLowV -= channelDataPoint.DischargerLowVoltage;
                _sumInverterHighV -= channelDataPoint.DischargerHighVoltage;
                _sumLedDetect -= channelDataPoint.LedDetect;

                _nDeviceCounters--;

                _sumVRefTotal -= channelDataPoint.AverageVRef;
                _nVRefCount --;

                // Drops the hold taken when this point was added.
                channelDataPoint.Release();
            }

            _periodDataQueue.Enqueue(dataPoint);

            // Window average of the reference plus the device correction; both gains and Vdda
            // follow from it.
            VRefCounts = _sumVRefTotal / _nVRefCount;
            VRefCounts = VRefCounts + _device.VRefCorrection;

            AnInGain = 3103.030303030303 / VRefCounts;

            AnOutGain = 0.000322265625 * VRefCounts;

            // 3.3 Volt supply voltage
            Vdda = 3.3 * AnInGain;


            double dacCounts = _dacOutputTotal / _nDeviceCounters;
            DacOutputCounts = dacCounts;
            DacOutputVoltage = Device.ConvertCountsToVoltage(dacCounts, VRefCounts);

            // RMS over the whole window: the square root of total squares over total count, scaled
            // by AnInGain before conversion and by the calibration factor after, rounded to three
            // digits. A zero count gives 0.
            BatVoltUnload = _nVoltCountTotal > 0 ?
                Math.Round(Device.ConvertCountsToBatteryVoltage(Math.Sqrt(_sqVoltageTotal / (double)_nVoltCountTotal) * AnInGain) * VoltageCorrectionFactor, RoundingDigits)
                : 0;
            BatDischargeVoltLoss = _nDischargeVoltLossCountTotal > 0 ?
                Math.Round(Device.ConvertCountsToBatteryVoltage(Math.Sqrt(_sqDischargeVoltLossTotal / (double)_nDischargeVoltLossCountTotal) * AnInGain) * VoltageCorrectionFactor, RoundingDigits)
                : 0;
            double current;
            if (_nCurrentCountTotal > 0)
            {
                current = Device.ConvertCountsToChargeCurrent(_avgChargeCurrentTotal / (double)_nCurrentCountTotal * AnInGain);
                // This should be: AvgChargeCurrent * Vout @ Cradle / Vbattery @ Cradle
                // Only when the battery has an integrated charger
                // When the value is reported 0V we are using an external charger, so we can not calculate the charge current
                if(_batteryHasIntegradedCharger && BatVoltUnload > 17)
                    current = _adapterOutputVoltage * current / BatVoltUnload * InternalBatteryChargerYield;

                // Example with adapter 20 V, a current of 2 A and BatVoltUnload 18 V: 20 * 2 / 18
                // * 0.94 ≈ 2.0889, which with a factor of 1.0 rounds to 2.089. At 17 V or below
                // the scaling is skipped.
                BatChargeCurrent = Math.Round(current * ChargeCurrentCorrectionFactor, RoundingDigits);
            }
            else
            {
                BatChargeCurrent = 0;
            }

            // Mean discharge current over the window; only points from the discharging channel add
            // counts.
            BatDischargeCurrent = _nDischargeAVRCurrentCountTotal > 0 ?
                Math.Round(_device.ConvertCountsToDischargeCurrent(_nDischargeAVRCurrentTotal / (double)_nDischargeAVRCurrentCountTotal * AnInGain) * DischargeCurrentCorrectionFactor, RoundingDigits)
                : 0;
            _batDischargeRMSCurrent = _nDischargeRMSCurrentCountTotal > 0 ?
                Math.Round(_device.ConvertCountsToDischargeCurrent(Math.Sqrt(_sqDischargeRMSCurrentTotal / (double)_nDischargeRMSCurrentCountTotal) * AnInGain) * DischargeCurrentCorrectionFactor, RoundingDigits)
                : 0;

            // Rails and LED detect are plain window means of per-point values. The rails are
            // scaled by AnInGain before conversion, and LED detect is not.
            DischargerLowVoltage = Device.ConvertCountsToInverterLowV(_sumInverterLowV / _nDeviceCounters * AnInGain);
            DischargerHighVoltage = Device.ConvertCountsToInverterHighV(_sumInverterHighV / _nDeviceCounters * AnInGain);
            LedDetect = Device.ConvertCountsToLedDetect(_sumLedDetect / _nDeviceCounters);

            // Impedance is computed only when the RMS discharge current exceeds 0.1, as the loss
            // over the average current times 1000. Example: a loss of 0.05 over 2.0 gives 25.
            // Results above 1000 become 0, and the result is rounded to a whole number.
            double resistance = 0;
            if (_batDischargeRMSCurrent > 0.1)
            {
                resistance = BatDischargeVoltLoss/BatDischargeCurrent*1000.0;
                if (resistance > 1000)
                {
                    resistance = 0;
                }
            }
            BatImpedance = Math.Round(resistance, 0);

            // When the loss reaches or exceeds the unloaded voltage, the loaded voltage is
            // reported equal to the unloaded one.
            BatVoltLoad = BatDischargeVoltLoss < BatVoltUnload ? Math.Round(BatVoltUnload - BatDischargeVoltLoss, RoundingDigits) : BatVoltUnload;

            _lastPointTime = dataPoint.ReceivedTime;

            // Sample time since the last event in milliseconds; the event fires only when this
            // strictly exceeds UpdateIntervalMS. Example: 500 ms with 1500 RMS counts in the
            // window gives SampleRate 1500 * (1000 / 500) = 3000.
            UInt32 passedMS = (UInt32)((TicksPassed - _lastEventFired) / 10L);
            if (UpdateIntervalMS >= passedMS)
            {
                return;
            }

            SampleRate = (long)(_nDischargeRMSCurrentCountTotal * (1000 / (double)passedMS));
            _lastEventFired = TicksPassed;
            if (UpdateIntervalPassed != null)
            {
                // Handlers run synchronously inside AddDataPoint, after all values have been
                // updated.
                UpdateIntervalPassed(this);
            }
        }

        public override string ToString()
        {
            // The last value printed is the number of points in the window.
            return Utils.Format("ChannelDataQueue: vBat: {0:0.000} [V]  vLoss: {1:0.000} [V]  iCharge: {2:0.000} [A]  iDischargeAVG: {3:0.000} [A]  iDischargeRMS: {4:0.000} [A]  rImpedance: {5:0} [Ohm] (name: {6}, counts: {7})",
                BatVoltUnload,
                BatDischargeVoltLoss,
                BatChargeCurrent,
                BatDischargeCurrent,
                _batDischargeRMSCurrent,
                BatImpedance,
                _name,
                _nVRefCount);
        }
    }
}
