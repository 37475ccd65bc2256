/*
 * Read-only readings of one channel: battery voltages with and without load, charge and discharge
 * current, impedance, booster, DAC and discharger voltages, reference counts, Vdda, gains, and
 * elapsed ticks and milliseconds.
 */
namespace BelnoRo.Core.Data
{
    public interface IChannelData
    {
        double BatChargeCurrent { get; }
        double BatVoltUnload { get; }
        double BatVoltLoad { get; }
        double BoosterVoltage { get; }
        double DacOutputVoltage { get; }
        double DischargerHighVoltage { get; }
        double DischargerLowVoltage { get; }
        double BatDischargeVoltLoss { get; }
        double BatImpedance { get; }
        double BatDischargeCurrent { get; }
        double VRefCounts { get; }
        double Vdda { get; }

        double AnInGain { get; }

        double AnOutGain { get; }

        ulong TicksPassed { get; }

        ulong MilliSecondPassed { get; }
    }
}
