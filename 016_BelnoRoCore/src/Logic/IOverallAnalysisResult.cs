/*
 * Outcome of checking results against parameters: a pass flag and a percentage for each test, plus
 * an overall pass, a warning flag and whether customer data is shown.
 */
namespace BelnoRo.Core.Logic
{
    public interface IOverallAnalysisResult
    {
        bool PassedDischargeVoltageTest { get; }

        bool PassedEnergyTest { get; }

        bool PassedCapicityTest { get; }

        bool PassedImpedanceTest { get; }

        bool PassedCutOffVoltageTest { get; }

        bool PassedChargeOutputVoltageTest { get; }

        bool PassedChargeDurationTest { get; }

        /// <summary>
        /// IResultData.ValidateWithParameters returns this type, so these flags reflect the
        /// parameters passed there.
        /// </summary>
        bool PassedOverall { get; }

        bool MeasurementWarnings { get; }

        double DischargeVoltagePercentage { get; }

        double EnergyPercentage { get; }

        double CapacityPercentage { get; }

        double ImpedancePercentage { get; }

        double CutOffVoltagePercentage { get; }

        double ChargeVoltagePercentage { get; }

        double ChargeDurationPercentage { get; }

        bool ShowCustomerData { get; }
    }
}
