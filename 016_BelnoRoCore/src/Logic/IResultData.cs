/*
 * Results of one battery analysis. They include the timings and started and finished flags of the
 * pre-charge, discharge and recharge phases, minimum and maximum currents and voltages, and the
 * measured capacity and energy per phase. The raw charger, discharger, measurement, dynamic and
 * BMS event log data are also available. It extends IDynamicDataProvider, draws charge and
 * discharge graphs as bitmaps, and keeps the slot's message log. ValidateWithParameters compares
 * these results with an IAnalysisParameters and yields an IOverallAnalysisResult.
 */
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Plugins;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BelnoRo.Core.Logic
{
    public interface IResultData : IDynamicDataProvider
    {
        string Name { get; }

        ICompanyInfo _TestCompany { get; }

        #region timings
        DateTime StartTime { get; }
        TimeSpan TotalDuration { get; }

        /// <summary>
        /// Each phase is given by a DateTime, a start TimeSpan and a duration TimeSpan, with
        /// matching Started and Finished flags further down.
        /// </summary>
        DateTime StartedPreCharging { get; }
        TimeSpan PreChargeStartTime { get; }
        TimeSpan PreChargeDuration { get; }

        DateTime StartedDischarging { get; }
        TimeSpan DischargeStartTime { get; }
        TimeSpan DischargeDuration { get; }

        DateTime StartedReCharging { get; }
        TimeSpan ReChargeStartTime { get; }
        TimeSpan ReChargeDuration { get; }
        TimeSpan ChargeDuration { get; }

        int AnalysisCount { get; }

        bool StartedPreCharge { get; }

        bool StartedDischarge { get; }
        bool StartedReCharge { get; }

        bool FinishedPreCharge { get; }

        bool FinishedDischarge { get; }

        bool FinishedReCharge { get; }

        //for corrupt battery data

        bool MarkInvalid { get; set; }

        //for charger cutbacks

        IChargerData LastPreChargeDataPoint { get; }

        IChargerData LastReChargeDataPoint { get; }

        //Discharge current limiting occurred

        bool DischargeCurrentLimitingOccurred { get; }

        /// <summary>
        /// Unlike the read-only flag above it, this count has a setter.
        /// </summary>
        int DischargeCurrentLimitingOccurredCount { get; set; }
        #endregion

        #region InContainer

        double MinDischargeCurrent { get; }

        double MaxDischargeCurrent { get; }

        double MinDischargeVoltage { get; }

        double MaxDischargeVoltage { get; }

        double MinChargeCurrent { get; }

        double MaxChargeCurrent { get; }

        double MinChargeVoltage { get; }

        double MaxChargeVoltage { get; }

        double MeasuredPreChargeCapacity { get; }

        double MeasuredPreChargeEnergy { get; }

        double MeasuredDischargeCapacity { get; }

        double MeasuredDischargeEnergy { get; }

        double MeasuredPostChargeCapacity { get; }

        double MeasuredPostChargeEnergy { get; }
        #endregion

        #region container for final data
        /// <summary>
        /// Each graph function takes a Rectangle for the document area and returns a Bitmap.
        /// </summary>
        Bitmap GetChargeGraph(Rectangle docSize);

        Bitmap GetTimeDischargeGraph(Rectangle docSize);

        Bitmap GetCapacityDischargeGraph(Rectangle docSize);

        double GetAverageDischargeVoltage();

        double GetAverageDischargeCurrent();

        double GetAverageImpedance();

        double GetMaximumImpedance();

        double GetAverageChargeCurrent();

        double GetAverageChargeVoltage();

        List<IDischargerData> GetDischargerData();

        List<IChargerData> GetChargerData();

        List<IMeasurementData> GetMeasurementData();

        List<IDynamicDataDescription> GetDynamicDataDescriptions();

        List<IDynamicData> GetDynamicData();

        BMSEventLogData GetBMSEventLogData();
        #endregion

        List<LogMessage> SlotMessageLog { get; }

        /// <summary>
        /// Pass the parameters to judge against; the returned object holds a pass flag and
        /// percentage per test.
        /// </summary>
        IOverallAnalysisResult ValidateWithParameters(IAnalysisParameters analysisParameters);
    }


}
