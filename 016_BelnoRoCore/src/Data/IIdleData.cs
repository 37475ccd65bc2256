/*
 * Time-stamped readings for the idle state: battery, booster and DAC voltages, discharger limits,
 * and a fast-change flag.
 */
namespace BelnoRo.Core.Data
{
    public interface IIdleData : ITimeData
    {
        double VBat { get; }

        double BoosterVoltage { get; }

        double DacOutputVoltage { get; }

        double HighDischargerVoltage { get; set; }

        double LowDischargerVoltage { get; set; }

        bool FastChange { get; }
    }
}
