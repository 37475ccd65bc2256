using System;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// Accumulates charge capacity and energy over all points and decides which points are stored.
    /// A point is stored when it is the first one, when storing is forced, or when it differs
    /// enough from the last stored point.
    /// </summary>
    public class ChargeDataFilter
    {
        private const double CHARGE_CURRENT_DIVIATION = 0.010; //A
        private const double CHARGE_VOLTAGE_DIVIATION = 0.010; //V
        /// <summary>
        /// 10 × 60 × 1000 = 600000 ms, so a point is stored at least once every ten minutes.
        /// </summary>
        private const double CHARGE_MAXIMUM_UPDATE_MILLI_SEC = 10*60*1000;

        private readonly AtomicObject<ChargerData> _lastSendChargeData = new AtomicObject<ChargerData>();
        private readonly AtomicDouble _lastChargeAh = new AtomicDouble();
        private readonly AtomicDouble _lastChargeWh = new AtomicDouble();
        private readonly AtomicDouble _chargeCapacity = new AtomicDouble();
        private readonly AtomicDouble _chargeEnergy = new AtomicDouble();

        public ChargeDataFilter()
        {
            Reset();
        }

        #region Main Functions

        public void Reset()
        {
            _chargeCapacity.Reset();
            _chargeEnergy.Reset();
            _lastChargeAh.Reset();
            _lastChargeWh.Reset();

            _lastSendChargeData.Reset();
        }

        public bool MustStorePoint(ChargerData data, bool forceStore)
        {
            bool stored = false;

            // Grab last data measure
            ChargerData lastPoint = _lastSendChargeData.Value;

            // currAh and currWh cover the span from the last stored point to this one. With no
            // stored point, the span starts at time 0 with zero current and voltage.
            double currAh, currWh;

            // Must we do a full calculation, or can we do a fast calculation??
            if (lastPoint != null)
            {
                // Full calculation
                Utils.CalculateAhWh( lastPoint.TimeMS, data.TimeMS, lastPoint.ChargeCurrent, data.ChargeCurrent, lastPoint.VBat, data.VBat, out currAh, out currWh );
            }
            else
            {
                // Partial calculation
                Utils.CalculateAhWh( 0, data.TimeMS, 0, data.ChargeCurrent, 0, data.VBat, out currAh, out currWh );
            }

            // Now set the capacity and energy
            _chargeCapacity.Add( currAh - _lastChargeAh );
            // Capacity above and energy here add only the growth since the previous call. If the
            // span gave 0.5 Ah last call and 0.8 Ah now, 0.3 Ah is added.
            _chargeEnergy.Add( currWh - _lastChargeWh );

            // And set in the data
            data.Capacity_Ah = _chargeCapacity;
            // The running totals go into every point, stored or not. Below, the null test comes
            // first, so lastPoint is never dereferenced when null. Deviations must exceed 10 mV or
            // 10 mA, and forceStore stores regardless.
            data.Energy_Wh = _chargeEnergy;

            // Check if we need to store this values
            if( (lastPoint == null || 
                // If there is a diviation in the battery voltage
                Math.Abs( lastPoint.VBat - data.VBat ) > CHARGE_VOLTAGE_DIVIATION ||
                // If there is a diviation in charge current
                Math.Abs( lastPoint.ChargeCurrent - data.ChargeCurrent ) > CHARGE_CURRENT_DIVIATION ||
                // Store points every 10 minutes
                (data.TimeMS - lastPoint.TimeMS) >= CHARGE_MAXIMUM_UPDATE_MILLI_SEC) || forceStore)
            {
                // It must be stored
                ObjectPool.Swap( _lastSendChargeData, data );

                // The stored point becomes the new baseline, so the next span starts from it and
                // nothing has to be subtracted.
                _lastChargeAh.Reset();
                _lastChargeWh.Reset();

                stored = true;
            }
            else
            {
                // Keep what this span has already contributed, so the next call adds only the
                // difference.
                _lastChargeAh.Set( currAh );
                _lastChargeWh.Set( currWh );
            }

            return stored;
        }

        #endregion

        #region Encapsules

        public ChargerData LastSendData
        {
            get { return _lastSendChargeData; }
            set { _lastSendChargeData.Set( value ); }
        }

        #endregion
    }
}
