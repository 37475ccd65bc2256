using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Discharge sample that can be pooled and stored in the database. Voltages are in V, but the
    /// booster and DAC voltages are in mV.
    /// </summary>
    public interface IDischargerData : ITimeData, IPoolable, IDatabaseObject<IDischargerData>
    {
        /// <summary>
        /// Describes that this data point needs to be taken with full speed.
        /// </summary>
        bool FastChange { get; }

        /// <summary>
        /// Voltage without load [V].
        /// </summary>
        double VBatUnLoad { get; }

        /// <summary>
        /// Voltage with load [V].
        /// </summary>
        double VBatLoad { get; }
            
        /// <summary>
        /// The discharge current [A].
        /// </summary>
        double DischargeCurrent { get; }

        /// <summary>
        /// Impedance [mOhm].
        /// </summary>
        double Impedance { get; }

        /// <summary>
        /// The capacity [Ah].
        /// </summary>
        double Capacity_Ah { get; set; }

        /// <summary>
        /// The energy [Wh].
        /// </summary>
        double Energy_Wh { get; set; }

        /// <summary>
        /// Gets or sets the value for the steering current [A].
        /// </summary>
        double SteerCurrent { get; set; }

        /// <summary>
        /// The booster voltage [mV].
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
        /// Inverter temperature [°C].
        /// </summary>
        double InverterTemperature { get; set; }

        /// <summary>
        /// The voltage of VDDA, measured by the tester.
        /// </summary>
        double Vdda { get; set; }
    }
}
