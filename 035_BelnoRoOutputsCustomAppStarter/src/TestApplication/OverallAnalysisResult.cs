/*
 * Reports a sample analysis outcome in which every individual test and the overall result pass.
 * Each score is 95 percent except charge duration, which is 80. MeasurementWarnings and
 * ShowCustomerData keep their default of false. With this result and results not marked invalid,
 * the {success} tag resolves to 1.
 */
using BelnoRo.Core.Logic;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class OverallAnalysisResult : IOverallAnalysisResult
    {
        public bool PassedDischargeVoltageTest { get; } = true;
        public bool PassedEnergyTest { get; } = true;
        public bool PassedCapicityTest { get; } = true;
        public bool PassedImpedanceTest { get; } = true;
        public bool PassedCutOffVoltageTest { get; } = true;
        public bool PassedChargeOutputVoltageTest { get; } = true;
        public bool PassedChargeDurationTest { get; } = true;
        public bool PassedOverall { get; } = true;
        public bool MeasurementWarnings { get; }
        public double DischargeVoltagePercentage { get; } = 95;
        public double EnergyPercentage { get; } = 95;
        public double CapacityPercentage { get; } = 95;
        public double ImpedancePercentage { get; } = 95;
        public double CutOffVoltagePercentage { get; } = 95;
        public double ChargeVoltagePercentage { get; } = 95;
        public double ChargeDurationPercentage { get; } = 80;
        public bool ShowCustomerData { get; }
    }
}
