/*
 * Holds one immutable reading of voltage, current, temperature and charger inputs, with a validity
 * test.
 */
namespace BelnoRo.Core.LowLevelInterface
{
    public class TesterData
    {
        public TesterData(double voltage, double current, double temperature, ExternInputs inputs)
        {
            Voltage = voltage;
            Current = current;
            Temperature = temperature;
            Inputs = inputs;
        }

        public double Voltage { get; }
        public double Current { get; }
        public double Temperature { get; }
        public ExternInputs Inputs { get; }

        /// <summary>
        /// A NaN voltage or temperature fails, and a null Inputs is accepted only when Current is
        /// NaN as well.
        /// </summary>
        public bool IsValid => !double.IsNaN(Voltage) && !double.IsNaN(Temperature) && (Inputs != null || double.IsNaN(Current));

        public override string ToString()
        {
            return $"TesterData: {Voltage:0.000} [V] - {Current:0.000} [A] - {Temperature:0.000} [C] - Inputs: {Inputs}";
        }
    }
}
