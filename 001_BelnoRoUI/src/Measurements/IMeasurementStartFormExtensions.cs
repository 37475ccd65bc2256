/*
 * Copies the pre-charge, discharge, recharge, charge-current, BMS-tracking and cycle-count
 * settings from an existing start form onto a new one, leaving its other properties untouched.
 */
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    internal static class IMeasurementStartFormExtensions
    {
        public static void ApplyModification(this MeasurementStartForm newForm, IMeasurementStartForm oldForm)
        {
            newForm.DoPreCharge = oldForm.DoPreCharge;
            newForm.DoDischarge = oldForm.DoDischarge;
            newForm.DoReCharge = oldForm.DoReCharge;
            newForm.MeasureChargeCurrent = oldForm.MeasureChargeCurrent;
            newForm.DoBMSTracking = oldForm.DoBMSTracking;
            newForm.CycleCount = oldForm.CycleCount;
        }
    }
}
