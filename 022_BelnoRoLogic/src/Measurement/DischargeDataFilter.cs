using System;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// Uses the same accumulation scheme as the charge filter, driven by discharge current and
    /// loaded battery voltage, with more triggers for storing a point.
    /// </summary>
    public class DischargeDataFilter
    {
        private const double DISCHARGE_VBAT_LOAD_DIVIATION = 0.001; //V
        private const double DISCHARGE_VBAT_UNLOAD_DIVIATION = 0.001; //V
        private const double DISCHARGE_CURRENT_DIVIATION = 0.001; //A
        private const double DISCHARGE_IMPEDANCE_DIVIATION = 0.0; //OHM
        /// <summary>
        /// 60000 ms, so a point is stored at least once per minute.
        /// </summary>
        private const double DISCHARGE_MAXIMUM_UPDATE_MILLI_SEC = 60000;

        private readonly AtomicObject<DischargerData> _lastSendDischargeData = new AtomicObject<DischargerData>();
        private readonly AtomicDouble _lastDischargeAh = new AtomicDouble();
        private readonly AtomicDouble _lastDischargeWh = new AtomicDouble();
        private readonly AtomicDouble _dischargeCapacity = new AtomicDouble();
        private readonly AtomicDouble _dischargeEnergy = new AtomicDouble();

        public DischargeDataFilter()
        {
            Reset();
        }

        #region Main Functions

        public void Reset()
        {
            _dischargeCapacity.Reset();
            _dischargeEnergy.Reset();
            _lastDischargeAh.Reset();
            _lastDischargeWh.Reset();

            _lastSendDischargeData.Reset();
        }

        public bool MustStorePoint(DischargerData data, bool forceStore)
        {
            bool stored = false;

            // Grab last data measure
            DischargerData lastPoint = _lastSendDischargeData.Value;

            // currAh and currWh span from the last stored point to this one and use the voltage
            // under load. The unloaded voltage only affects whether a point is stored.
            double currAh;
            double currWh;

            // Must we do a full calculation, or can we do a fast calculation??
            if( lastPoint != null )
            {
                // Full calculation
                Utils.CalculateAhWh( lastPoint.TimeMS, data.TimeMS, lastPoint.DischargeCurrent, data.DischargeCurrent, lastPoint.VBatLoad, data.VBatLoad, out currAh, out currWh );
            }
            else
            {
                // Partial calculation
                Utils.CalculateAhWh( 0, data.TimeMS, 0, data.DischargeCurrent, 0, data.VBatLoad, out currAh, out currWh );
            }

            // Now set the capacity and energy
            _dischargeCapacity.Add( currAh - _lastDischargeAh );
            // Capacity above and energy here add only the growth since the previous call. A span
            // of 0.2 Ah last call and 0.5 Ah now adds 0.3 Ah.
            _dischargeEnergy.Add( currWh - _lastDischargeWh );

            // And set in the data
            data.Capacity_Ah = _dischargeCapacity;
            // The totals go into every point, stored or not. Below, the null test comes first, so
            // lastPoint is never dereferenced when null. An impedance deviation of 0.0 means any
            // change stores a point, and FastChange or forceStore store it unconditionally.
            data.Energy_Wh = _dischargeEnergy;

            // Check if we need to store this values
            if( (lastPoint == null || 
                // If there is a diviation in the battery voltage, at load
                Math.Abs( lastPoint.VBatLoad - data.VBatLoad ) > DISCHARGE_VBAT_LOAD_DIVIATION ||
                // If there is a diviation in the battery voltage, un load
                Math.Abs( lastPoint.VBatUnLoad - data.VBatUnLoad ) > DISCHARGE_VBAT_UNLOAD_DIVIATION ||
                // If there is a diviation in the discharge current
                Math.Abs( lastPoint.DischargeCurrent - data.DischargeCurrent ) > DISCHARGE_CURRENT_DIVIATION ||
                // If there is a diviation in the battery internal impedance               
                Math.Abs( lastPoint.Impedance - data.Impedance ) > DISCHARGE_IMPEDANCE_DIVIATION ||
                // Store points every 60 seconds
                (data.TimeMS - lastPoint.TimeMS) >= DISCHARGE_MAXIMUM_UPDATE_MILLI_SEC ||
                // Store points faster when we are discharging slowly and have the device connected
                data.FastChange) || forceStore) 
            {
                // It must be stored
                ObjectPool.Swap( _lastSendDischargeData, data );

                // The stored point is the new baseline, so the next span starts from it with
                // nothing to subtract.
                _lastDischargeAh.Reset();
                _lastDischargeWh.Reset();

                stored = true;
            }
            else
            {
                // Remember this span's contribution, so the next call adds only the difference.
                _lastDischargeAh.Set( currAh );
                _lastDischargeWh.Set( currWh );
            }

            return stored;
        }

        #endregion

        #region Encapsules

        public DischargerData LastSendData
        {
            get { return _lastSendDischargeData; }
            set { _lastSendDischargeData.Set( value ); }
        }

        #endregion
    }
}
