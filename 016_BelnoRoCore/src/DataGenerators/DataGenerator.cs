/*
 * Shared base for the generators. It keeps two clocks that Tick advances together, and it
 * integrates running Ah and Wh totals between successive samples.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.DataGenerators
{
    public abstract class DataGenerator
    {
        private double _lastVoltage;
        private double _lastCurrent;
        private UInt64 _lastTimeMs;

        protected DataGenerator(DemoParameters parameters)
        {
            Parameters = parameters;
        }

        public void Tick(UInt64 timePassed)
        {
            TimeMS += timePassed;
            GenerationTimeMS += timePassed;
        }

        /// <summary>
        /// Integrates from the previous stored sample to this one; the first call starts from zero
        /// time, voltage and current. It then saves this sample as the next starting point.
        /// </summary>
        protected void UpdateAhWh(double voltage, double current)
        {
            double dA, dWh;
            Utils.CalculateAhWh(_lastTimeMs, TimeMS, _lastCurrent, current, _lastVoltage, voltage, out dA, out dWh);

            RunningCapacity += dA;
            RunningEnergy += dWh;
            _lastTimeMs = TimeMS;
            _lastVoltage = voltage;
            _lastCurrent = current;
        }

        protected UInt64 TimeMS { get; private set; }
        public UInt64 GenerationTimeMS { get; set; }
        protected DemoParameters Parameters { get; }

        public double RunningCapacity { get; set; }
        public double RunningEnergy { get; set; }

        public bool MustStop { get; set; }
    }
}
