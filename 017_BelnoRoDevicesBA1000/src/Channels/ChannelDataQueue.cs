/*
 * Keeps a sliding time window of channel data points together with running totals of their sums
 * and counts, so each AddDataPoint updates the windowed averages without rescanning the queue. A
 * new point is added to the totals, and points older than DataPeriodMS relative to it are
 * subtracted and dropped. Battery voltages, currents, impedance and gains are then recomputed from
 * the totals. Calibration factors and the integrated-charger setting, supplied by
 * SetCalibrationData and SetChargeCurrentCorrection, scale the results. Once enough counted
 * samples have passed since the last notification, SampleRate is updated and UpdateIntervalPassed
 * is raised.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Devices.BA1000.Channels
{
    internal class ChannelDataQueue : IChannelData
    {
	    /// <summary>
	    /// Multiplied into the charge current when the battery has its own charger and reads above
	    /// 5 V; see AddDataPoint.
	    /// </summary>
	    private const double InternalBatteryChargerYield = 0.94;
	    private const int AveragePacketsPerSecond = 300;       // In reality we get around 280, but 300 make sufficient space
	    private const int RoundingDigits = 3;

        /// <summary>
        /// Holds the points inside the window, oldest first. Each point keeps a Take on its owning
        /// array until it is dequeued.
        /// </summary>
        private readonly Queue<ChannelDataPoint> _periodDataQueue;
        private readonly string _name;
        private readonly Device _device;

        /// <summary>
        /// Running totals over the queued points. Every addition in AddDataPoint has a matching
        /// subtraction when a point leaves the window, and Clear zeroes both, so the totals stay
        /// equal to the sums over the queue's contents.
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
        /// These are doubles because they accumulate values the points already hand out as doubles
        /// or as converted fixed-point numbers.
        /// </summary>
        private double _sumVRefTotal;
        private double _dacOutputTotal;
        private double _nVRefCount;
        private double _sumInverterLowV;
        private double _sumInverterHighV;
        private double _sumLedDetect;
        private double _nDeviceCounters;
	    /// <summary>
	    /// The RMS discharge current is kept private. It only gates the impedance calculation and
	    /// appears in ToString.
	    /// </summary>
	    private double _batDischargeRMSCurrent;
        /// <summary>
        /// Holds the TicksPassed value at the last UpdateIntervalPassed. The distance from it
        /// decides when the next event fires.
        /// </summary>
        private ulong _lastEventFired;
        private DateTime _lastPointTime = DateTime.UtcNow;
        /// <summary>
        /// SetChargeCurrentCorrection sets this to true when it is given a positive adapter
        /// voltage.
        /// </summary>
        private bool _batteryHasIntegradedCharger;
        private double _adapterOutputVoltage;

        /// <summary>
        /// Both short constructors also use periodMS as the update interval, so they always pass
        /// the constructor's interval check.
        /// </summary>
        internal ChannelDataQueue(int periodMS, Device device) : this(periodMS, periodMS, null, device)
        {
        }

        internal ChannelDataQueue(int periodMS, string name, Device device) : this(periodMS, periodMS, name, device)
        {
        }

        internal ChannelDataQueue(int periodMS, int updateIntervalMS, string name, Device device)
        {
            // An update interval longer than the window is rejected; an equal one is allowed.
            if (updateIntervalMS > periodMS)
            {
                throw new ArgumentException("updateIntervalMS must be smaller or equal to periodMS");
            }

	        DataPeriodMS = periodMS;
            UpdateIntervalMS = updateIntervalMS;
            _name = name;
            _device = device;
            // The packet rate only sizes the queue's initial capacity. For example, periodMS 500
            // gives 500 / 1000 * 300 = 150 slots.
            _periodDataQueue = new Queue<ChannelDataPoint>((int)(periodMS / 1000.0 * AveragePacketsPerSecond));

            // Clear gives every total and output its starting value, including gains of 1.0.
            Clear();
        }

        internal event Action<ChannelDataQueue> UpdateIntervalPassed;

        /// <summary>
        /// Discharge current uses one factor for all channels, while the voltage and charge current
        /// factors are looked up per channel. All three stay 1.0 until this is called.
        /// </summary>
        internal void SetCalibrationData(Channel channel, ICalibrationData calibrationData)
        {
            DischargeCurrentCorrectionFactor = calibrationData.DischargeCurrentFactor;
            VoltageCorrectionFactor = calibrationData.GetVoltageFactor(channel);
            ChargeCurrentCorrectionFactor = calibrationData.GetChargeCurrentFactor(channel);
        }

        /// <summary>
        /// Any positive adapter voltage switches on the charger rescaling in AddDataPoint, and zero
        /// or a negative value switches it off.
        /// </summary>
        internal void SetChargeCurrentCorrection(double adapterOutputVoltage)
        {
            _batteryHasIntegradedCharger = adapterOutputVoltage > 0.0;
            _adapterOutputVoltage = adapterOutputVoltage;
        }

        /// <summary>
        /// TicksPassed, _lastEventFired, the calibration factors and the charger setting are not
        /// reset here.
        /// </summary>
        internal void Clear()
        {
            _periodDataQueue.Clear();

            _avgChargeCurrentTotal
                = _nCurrentCountTotal = _sqVoltageTotal = _nVoltCountTotal
                = _sqDischargeRMSCurrentTotal = _nDischargeRMSCurrentCountTotal 
                = _nDischargeAVRCurrentTotal = _nDischargeAVRCurrentCountTotal
                = _sqDischargeVoltLossTotal =_nDischargeVoltLossCountTotal
                = 0;
            _sumVRefTotal = _nVRefCount = _nDeviceCounters = 0.0;
			VRefCounts = 0.0;
			Vdda = 0.0;
            _dacOutputTotal = 0.0;
            DacOutputVoltage = 0.0;
            BatChargeCurrent = 0.0;
            BatVoltUnload = 0.0;
            BatVoltLoad = 0.0;
            BatDischargeVoltLoss = 0.0;
	        _batDischargeRMSCurrent = 0.0;
            BatDischargeCurrent = 0.0;
            BatImpedance = 0.0;
            BoosterVoltage = 0;
            DacOutputVoltage = 0;
            SampleRate = 0;
            _sumInverterLowV = 0.0;
            _sumInverterHighV = 0.0;
            _sumLedDetect = 0.0;
            DischargerLowVoltage = 0.0;
            DischargerHighVoltage = 0.0;
            AnInGain = 1.0;
			AnOutGain = 1.0;
            LedDetect = 0;
        }

        public double VRefCounts { get; private set; }    
        public double Vdda { get; private set; }

        public double AnInGain { get; private set; } 

        public double AnOutGain { get; private set; } 

		internal double VoltageCorrectionFactor { get; private set; } = 1.0;

        internal double DischargeCurrentCorrectionFactor { get; private set; } = 1.0;
		internal double ChargeCurrentCorrectionFactor { get; private set; } = 1.0;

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
        /// Discharge power uses the loaded voltage and charge power the unloaded voltage, each
        /// times the matching current.
        /// </summary>
        internal double DischargePower => BatVoltLoad * BatDischargeCurrent;
        internal double ChargePower => BatVoltUnload * BatChargeCurrent;

        /// <summary>
        /// Grows by each added point's CurrentCount and never shrinks, unlike the windowed totals.
        /// </summary>
        public ulong TicksPassed { get; private set; }
        /// <summary>
        /// Divides the accumulated count by ten, the same scale AddDataPoint uses to measure the
        /// time between update events.
        /// </summary>
        public ulong MilliSecondPassed => TicksPassed / 10;

        public long SampleRate { get; private set; }

        /// <summary>
        /// Adds one point. The point is counted into the totals first, older points are then
        /// removed, and only then is it enqueued. The new point itself is never removed, so
        /// _nVRefCount and _nDeviceCounters are at least 1 when they serve as divisors below.
        /// </summary>
        internal void AddDataPoint(ChannelDataPoint dataPoint, bool trace)
        {
            // Holds the point's array while the point sits in the queue. The matching Release is
            // in the removal loop below.
            dataPoint.Take();

            TicksPassed += dataPoint.CurrentCount;

            _avgChargeCurrentTotal += dataPoint.AverageChargeCurrentSum;
            _nCurrentCountTotal += dataPoint.CurrentCount;

            // Add for Vac RMS calculations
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

            // Not averaged: the latest point's value replaces the previous one after being divided
            // by 1000.
            BoosterVoltage = dataPoint.BoosterMilliVoltage / 1000.0;
            _dacOutputTotal += dataPoint.DacOutputCounts;

            _nDeviceCounters += 1;
            _sumVRefTotal += dataPoint.AverageVRef;
            _nVRefCount += 1;

            // Removes points from the front while the oldest is more than DataPeriodMS older than
            // the new point. With a 1000 ms window, for example, a point 1001 ms older goes and
            // one exactly 1000 ms older stays.
            while (_periodDataQueue.Count > 0)
            {
                if (dataPoint.ReceivedTime.Subtract(_periodDataQueue.Peek().ReceivedTime).TotalMilliseconds <= DataPeriodMS)
                {
                    break;
                }

                var removePoint = _periodDataQueue.Dequeue();

                _avgChargeCurrentTotal -= removePoint.AverageChargeCurrentSum;
                _nCurrentCountTotal -= removePoint.CurrentCount;

                _sqVoltageTotal -= removePoint.SquareVoltageSum;
                _nVoltCountTotal -= removePoint.VoltageCount;

                _sqDischargeRMSCurrentTotal -= removePoint.DischargeRMSCurrentSum;
                _nDischargeRMSCurrentCountTotal -= removePoint.DischargeRMSCurrentCount;
                _nDischargeAVRCurrentTotal -= removePoint.DischargeAVGCurrentSum;
                _nDischargeAVRCurrentCountTotal -= removePoint.DischargeAVGCurrentCount;
                _sqDischargeVoltLossTotal -= removePoint.VoltLossSquareSum;
                _nDischargeVoltLossCountTotal -= removePoint.VoltLossCount;

                _dacOutputTotal -= removePoint.DacOutputCounts;

                _sumInverterLowV -= removePoint.DischargerLowVoltage;
	            _sumInverterHighV -= removePoint.DischargerHighVoltage;
                _sumLedDetect -= removePoint.LedDetect;

                --_nDeviceCounters;
                _sumVRefTotal -= removePoint.AverageVRef;
                --_nVRefCount;

                removePoint.Release();
            }

            _periodDataQueue.Enqueue(dataPoint);

            // The window's mean reference plus the device's correction must be computed first,
            // because the gains and every conversion below depend on it.
            VRefCounts = _sumVRefTotal / _nVRefCount;    // °Average VRef over sampled time period
            VRefCounts += _device.VRefCorrection;
            AnInGain = 3103.030303030303 / VRefCounts;   // °V_anin corresponding to 1 ADCC -> ADCC/2^15 ->  A_in_Gain (because numerator = (16+1)R_adc+R_top, 16 -> 3103.030303030303)
            // AnOutGain grows with VRefCounts, while AnInGain and Vdda shrink as it grows.
            AnOutGain = 0.000322265625 * VRefCounts;
            Vdda = 3.3 * AnInGain;

            // The mean DAC counts per point in the window are converted against the same corrected
            // reference.
            var deviceVoltDac = _dacOutputTotal / _nDeviceCounters;   // DAC counts
            DacOutputCounts = deviceVoltDac;
            DacOutputVoltage = Device.ConvertCountsToVoltage(deviceVoltDac, VRefCounts);

            // Voltage Unloaded - VBat - V_rms(BATT_IN) -> V_gain/ADC channel count ->Vdda/2^15 -> Participial voltage divider
            // New calculation with corrected errors for 123 t_gap>3ms
            BatVoltUnload = _nVoltCountTotal > 0
                ? Math.Round(Device.ConvertCountsToBatteryVoltage(Math.Sqrt(_sqVoltageTotal / (double)_nVoltCountTotal) * AnInGain) * VoltageCorrectionFactor, RoundingDigits)
                : 0;

            // °V_loss - V_delta(BatIn) -> Same than V_rms(BatIn) but on Voltage loss transitions
            // New calculation with corrected errors for 123 t_gap>3ms
            BatDischargeVoltLoss = (_nDischargeVoltLossCountTotal > 0)
                ? Math.Round(Device.ConvertCountsToBatteryVoltage(Math.Sqrt(_sqDischargeVoltLossTotal / (double)_nDischargeVoltLossCountTotal) * AnInGain) * VoltageCorrectionFactor, RoundingDigits)
                : 0;

		// Mean charge counts times AnInGain are converted to a current. This needs the
		// BatVoltUnload computed just above, so the voltage block must stay before this one.
		if (_nCurrentCountTotal > 0)
            {
                BatChargeCurrent = Device.ConvertCountsToChargeCurrent((double)_avgChargeCurrentTotal / _nCurrentCountTotal * AnInGain);

                // With an integrated charger and more than 5 V unloaded, the current is rescaled.
                // For example, an adapter at 12 V, a battery at 6 V and 1.0 A give 12 * 1.0 / 6 *
                // 0.94 = 1.88 A.
                if (_batteryHasIntegradedCharger && BatVoltUnload > 5.0)
                {
                    BatChargeCurrent = _adapterOutputVoltage * BatChargeCurrent / BatVoltUnload * InternalBatteryChargerYield;
                }

                // The calibration factor and rounding come last, after any charger rescaling.
                BatChargeCurrent = Math.Round(BatChargeCurrent * ChargeCurrentCorrectionFactor, RoundingDigits);
            }
            else
            {
                BatChargeCurrent = 0.0;
            }

            // Average and RMS discharge currents share the device conversion and the calibration
            // factor. Only the RMS current takes the square root of the mean square.
            BatDischargeCurrent = (_nDischargeAVRCurrentCountTotal > 0) 
                ? Math.Round(_device.ConvertCountsToDischargeCurrent((double)_nDischargeAVRCurrentTotal / _nDischargeAVRCurrentCountTotal * AnInGain) * DischargeCurrentCorrectionFactor, RoundingDigits) 
                : 0.0;

	        _batDischargeRMSCurrent = (_nDischargeRMSCurrentCountTotal > 0)
		        ? Math.Round(_device.ConvertCountsToDischargeCurrent(Math.Sqrt((double)_sqDischargeRMSCurrentTotal / (double)_nDischargeRMSCurrentCountTotal) * AnInGain) * DischargeCurrentCorrectionFactor, RoundingDigits) 
		        : 0.0;



            // These averages divide by the number of points in the window, not by a sample count.
            DischargerLowVoltage = Device.ConvertCountsToInverterLowV( (_sumInverterLowV / _nDeviceCounters) * AnInGain );
	        DischargerHighVoltage = Device.ConvertCountsToInverterHighV( (_sumInverterHighV / _nDeviceCounters) * AnInGain );

            LedDetect = Device.ConvertCountsToLedDetect(_sumLedDetect / _nDeviceCounters);

            // Impedance is only computed when the RMS discharge current exceeds 0.1. For example,
            // a 0.05 V loss at 2 A gives 25. Results above 1000 are replaced by 0, and the value
            // is rounded to a whole number.
            double impedance = 0;
            if (_batDischargeRMSCurrent > 0.1)
            {
                impedance = BatDischargeVoltLoss / BatDischargeCurrent * 1000.0;
                if (impedance > 1000.0) impedance = 0.0;
            }
            BatImpedance = Math.Round(impedance, 0);

            // The loaded voltage is the unloaded voltage minus the loss, e.g. 12.4 - 0.3 = 12.1.
            // If the loss is not smaller, the unloaded value is kept.
            BatVoltLoad =
                (BatDischargeVoltLoss < BatVoltUnload) ? Math.Round(BatVoltUnload - BatDischargeVoltLoss, RoundingDigits) : BatVoltUnload;

            _lastPointTime = dataPoint.ReceivedTime;

            // Elapsed time is the count growth since the last event divided by ten. With
            // UpdateIntervalMS 100, a growth of 1005 gives 100 and returns, while 1020 gives 102
            // and fires.
            uint processedPasedMS = (uint)((TicksPassed - _lastEventFired) / 10);
            if (processedPasedMS <= UpdateIntervalMS)
            {
                return;
            }

            // Scales the windowed RMS discharge count to a per-second rate over the elapsed value;
            // for example, 5100 counts over 102 gives 50000.
            SampleRate = (long)(_nDischargeRMSCurrentCountTotal * (1000.0 / processedPasedMS));

            // Recorded before invoking, so the next interval starts here and handlers already see
            // the new SampleRate.
            _lastEventFired = TicksPassed;
            UpdateIntervalPassed?.Invoke(this);
        }

        /// <summary>
        /// Prints the last computed values. The counts shown are the number of points now in the
        /// window.
        /// </summary>
        public override string ToString()
        {
            return Utils.Format("ChannelDataQueue: vBat: {0:0.000} [V]  vLoss: {1:0.000} [V]  iCharge: {2:0.000} [A]  iDischargeAVG: {3:0.000} [A]  iDischargeRMS: {4:0.000} [A]  rImpedance: {5:0} [Ohm] (name: {6}, counts: {7})",
                BatVoltUnload, BatDischargeVoltLoss, BatChargeCurrent, BatDischargeCurrent, _batDischargeRMSCurrent, BatImpedance, _name, _nVRefCount);
        }
    }
}
