/*
 * Builds a discharge-only MeasurementParameters for a quick test, copying the discharge plugin
 * profile from the first measurement of the battery parameter file in the QuickTest folder under
 * the application path.
 */
using System.IO;
using BelnoRo.Core;
using BelnoRo.Core.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic.Measurement
{
    public class QuickTestParameters
    {
        private QuickTestParameters( MeasurementParameters parameters )
        {
            Parameters = parameters;
        }
            

        public MeasurementParameters Parameters { get; set; }

        public static MeasurementParameters TestLiOn()
        {
            // The loaded file needs at least one entry in Measurements, or the index at the end
            // throws.
            var bp = BatteryParameters.FileLoad(Path.Combine(Utils.ApplicationPath, "QuickTest"), false);

            var mp = new MeasurementParameters("QuickTest");

            mp.UseExternalLoad = false;

            mp.TrackBatteryBMS = false;

            mp.BMSCheckInterval = 10;

            mp.AnalysisMode = AnalysisMode.DO_DISCHARGE;

            // Both charge percentages and the pause are zero, and the analysis runs once without
            // looping.
            mp.PreChargePercentage = 0;

            mp.ReChargePercentage = 0;

            mp.PauseBetweenDischargeAndCharge = 0;

            mp.TimesRepeatAnalysis = 1;

            mp.LoopMeasurmentSteps = false;

            mp.PrintReportAutomatically = false;

            mp.DischargePluginProfile = bp.Measurements[0].DischargePluginProfile;

            return mp;
        }
    }
}
