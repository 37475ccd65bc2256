/*
 * Implements the result interfaces with fixed values and no measured data. Every get-only property
 * keeps its default (null, zero, false, or the default DateTime or TimeSpan). The graph getters
 * return null, the data getters build new empty lists on each call, and the average and impedance
 * getters return constants. Only MarkInvalid and DischargeCurrentLimitingOccurredCount can be set,
 * and SlotMessageLog is the one collection that keeps its contents between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

// ReSharper disable UnassignedGetOnlyAutoProperty

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class ResultData : IResultData, IDynamicDataProvider
    {
        /// <summary>
        /// Returns false without invoking the callback, so a consumer gets no dynamic data from
        /// this provider.
        /// </summary>
        public bool GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return false;
        }

        /// <summary>
        /// Never assigned, so it is null; GetDynamicDataDescriptions, by contrast, returns an empty
        /// list.
        /// </summary>
        public IDynamicDataDescription[] DataDescription { get; }

        public DataSource DataSource { get; }

        public string Name { get; }

        public ICompanyInfo _TestCompany { get; }

        public DateTime StartTime { get; }

        public TimeSpan TotalDuration { get; }

        public DateTime StartedPreCharging { get; }

        public TimeSpan PreChargeStartTime { get; }

        public TimeSpan PreChargeDuration { get; }

        public DateTime StartedDischarging { get; }

        public TimeSpan DischargeStartTime { get; }

        public TimeSpan DischargeDuration { get; }

        public DateTime StartedReCharging { get; }

        public TimeSpan ReChargeStartTime { get; }

        public TimeSpan ReChargeDuration { get; }

        public TimeSpan ChargeDuration { get; }

        /// <summary>
        /// Stays 0 here, while ResultPathInfo has its own AnalysisCount of 1, so the two do not
        /// agree.
        /// </summary>
        public int AnalysisCount { get; }

        public bool StartedPreCharge { get; }

        public bool StartedDischarge { get; }

        public bool StartedReCharge { get; }

        public bool FinishedPreCharge { get; }

        public bool FinishedDischarge { get; }

        public bool FinishedReCharge { get; }

        /// <summary>
        /// Writes are stored, but nothing in this class reads them back.
        /// </summary>
        public bool MarkInvalid { get; set; }

        public IChargerData LastPreChargeDataPoint { get; }

        public IChargerData LastReChargeDataPoint { get; }

        public bool DischargeCurrentLimitingOccurred { get; }

        public int DischargeCurrentLimitingOccurredCount { get; set; }

        public double MinDischargeCurrent { get; }

        public double MaxDischargeCurrent { get; }

        public double MinDischargeVoltage { get; }

        public double MaxDischargeVoltage { get; }

        public double MinChargeCurrent { get; }

        public double MaxChargeCurrent { get; }

        public double MinChargeVoltage { get; }

        public double MaxChargeVoltage { get; }

        public double MeasuredPreChargeCapacity { get; }

        public double MeasuredPreChargeEnergy { get; }

        public double MeasuredDischargeCapacity { get; }

        public double MeasuredDischargeEnergy { get; }

        public double MeasuredPostChargeCapacity { get; }

        public double MeasuredPostChargeEnergy { get; }

        /// <summary>
        /// Created once per instance, unlike the lists the Get…Data methods return, so messages
        /// that callers add accumulate.
        /// </summary>
        public List<LogMessage> SlotMessageLog { get; } = new List<LogMessage>();
        /// <summary>
        /// docSize is ignored and null is returned, so any caller that draws the bitmap must handle
        /// null.
        /// </summary>
        public Bitmap GetChargeGraph(Rectangle docSize)
        {
            return null;
        }

        public Bitmap GetTimeDischargeGraph(Rectangle docSize)
        {
            return null;
        }

        public Bitmap GetCapacityDischargeGraph(Rectangle docSize)
        {
            return null;
        }

        /// <summary>
        /// These averages are constants, for example a discharge voltage of 36 and a current of 7,
        /// while the data lists below stay empty, so no average follows from any sample.
        /// </summary>
        public double GetAverageDischargeVoltage()
        {
            return 36;
        }

        public double GetAverageDischargeCurrent()
        {
            return 7;
        }

        public double GetAverageImpedance()
        {
            return 0.2;
        }

        public double GetMaximumImpedance()
        {
            return 0.2123;
        }

        public double GetAverageChargeCurrent()
        {
            return 1.8;
        }

        public double GetAverageChargeVoltage()
        {
            return 36;
        }

        public List<IDischargerData> GetDischargerData()
        {
            return new List<IDischargerData>();
        }

        public List<IChargerData> GetChargerData()
        {
            return new List<IChargerData>();
        }

        public List<IMeasurementData> GetMeasurementData()
        {
            return new List<IMeasurementData>();
        }

        public List<IDynamicDataDescription> GetDynamicDataDescriptions()
        {
            return new List<IDynamicDataDescription>();
        }

        public List<IDynamicData> GetDynamicData()
        {
            return new List<IDynamicData>();
        }

        /// <summary>
        /// Wraps a new empty item list, so the event log has no entries.
        /// </summary>
        public BMSEventLogData GetBMSEventLogData()
        {
            return new BMSEventLogData(new List<IBMSEventLogItem>());
        }

        /// <summary>
        /// Ignores the parameters and returns a new OverallAnalysisResult with whatever its
        /// constructor sets.
        /// </summary>
        public IOverallAnalysisResult ValidateWithParameters(IAnalysisParameters analysisParameters)
        {
            return new OverallAnalysisResult();
        }
    }
}
