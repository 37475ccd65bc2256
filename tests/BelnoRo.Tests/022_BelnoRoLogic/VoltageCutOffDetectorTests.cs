using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Logic.Measurement;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    public class VoltageCutOffDetectorTests
    {
        [Fact]
        public void ADetectorWithoutALoggerTakesTheVoltageBeforeTheLoadCutsOff()
        {
            var detector = new VoltageCutOffDetector();
            detector.CheckCutOffVoltage(Sample(1000, 48, 6));
            // the battery's protection cuts the load: voltage and current fall together
            detector.CheckCutOffVoltage(Sample(2000, 40, 0));

            Assert.Equal(48, detector.CutOffVoltage);
        }

        private static DischargerData Sample(ulong timeMs, double voltage, double current)
        {
            var data = ObjectPool.New<DischargerData>();
            data.TimeMS = timeMs;
            data.VBatLoad = voltage;
            data.DischargeCurrent = current;
            return data;
        }
    }
}
