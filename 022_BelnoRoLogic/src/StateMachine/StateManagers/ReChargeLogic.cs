/*
 * Reuses the PreChargeLogic behaviour for recharging by overriding its start, stop and
 * data-storage hooks so they report to the battery slot's recharge methods, and by taking the
 * target charge percentage from the recharge measurement parameter.
 */
using System;
using BelnoRo.Logic;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
    [Serializable]
    public class ReChargeLogic : PreChargeLogic
    {
        #region Constructors

        public ReChargeLogic()
        {
            
        }

        public ReChargeLogic(BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel) : base(slot, parameters, channel)
        {

        }

        #endregion
        #region Properties


        protected override void OnStarted()
        {
            this.BatterySlot.ReChargingStarted();
        }

        protected override void StoreData(ChargerData data)
        {
            this.BatterySlot.ReChargeDataAdded(data);
        }


        protected override void OnStopped()
        {
            this.BatterySlot.ReChargingStopped();
        }

        /// <summary>
        /// Falls back to 100 when Parameters, MeasurementParams or ReChargePercentage is null.
        /// </summary>
        protected override float ChargeToPercentage => Parameters?.MeasurementParams?.ReChargePercentage ?? 100;

        #endregion
    }
}
