using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Describes object containing charger data.
    /// </summary>
    public interface IChargerData : ITimeData, IPoolable, IDatabaseObject<IChargerData>
    {
        /// <summary>
        /// Describes that this data point needs to be taken with full speed.
        /// </summary>
        bool FastChange { get; }

        /// <summary>
        /// Capacity [Ah].
        /// </summary>
        double Capacity_Ah { get; set; }

        /// <summary>
        /// Energy [Wh].
        /// </summary>
        double Energy_Wh { get; set; }

        /// <summary>
        /// Battery voltage [V].
        /// </summary>
        double VBat { get; }

        /// <summary>
        /// Booster voltage [mV].
        /// </summary>
        double BoosterVoltage { get; set; }

        /// <summary>
        /// DAC control loop voltage [mV].
        /// </summary>
        double DacOutputVoltage { get; }

        /// <summary>
        /// DAC max control loop voltage [mV].
        /// </summary>
        double HighDischargerVoltage { get; set; }

        /// <summary>
        /// DAC min control loop voltage [mV].
        /// </summary>
        double LowDischargerVoltage { get; set; }

        /// <summary>
        /// The voltage of VDDA, measured by the tester.
        /// </summary>
        double Vdda { get; set; }

        /// <summary>
        /// Gets the charge current [A].
        /// </summary>
        double ChargeCurrent { get; }
    }
}
