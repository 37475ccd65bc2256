using System;
using System.Linq;
using Xunit;

namespace BelnoRo.Tests.DemoAnalyzer
{
    public class DemoAnalyzerTests
    {
        /// <summary>
        /// The demo channel's battery, which the UI tests' measurements run on: its voltage falls and
        /// its Ah grow while it discharges, both grow while it charges.
        /// </summary>
        [Fact]
        public void TheDemoChannelsBatteryFallsWhileDischargingAndRisesWhileCharging()
        {
            var domain = AppDomain.CreateDomain("DEMO", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            var demo = (DemoProgram)domain.CreateInstanceAndUnwrap(typeof(DemoProgram).Assembly.FullName, typeof(DemoProgram).FullName);
            try
            {
                demo.StartAsDemo();

                var discharge = demo.Discharge(5, 4);
                Assert.True(discharge[0].Zip(discharge[0].Skip(1), (before, after) => after < before).All(falls => falls));
                Assert.True(discharge[1].Zip(discharge[1].Skip(1), (before, after) => after > before).All(grows => grows));

                var charge = demo.Charge(3);
                Assert.True(charge[0].Last() > charge[0].First() && charge[1].Last() > charge[1].First());
            }
            finally
            {
                demo.Stop();
            }
        }
    }
}
