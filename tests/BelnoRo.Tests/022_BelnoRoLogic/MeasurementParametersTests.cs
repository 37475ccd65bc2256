using BelnoRo.Core.Logic;
using BelnoRo.Logic.Data;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    public class MeasurementParametersTests
    {
        [Fact]
        public void MeasurementParametersReadBackFromTheirXmlAreTheSameParameters()
        {
            var parameters = new MeasurementParameters("Quick discharge") { AnalysisMode = AnalysisMode.DO_DISCHARGE, TimesRepeatAnalysis = 2 };

            var read = Assert.IsType<MeasurementParameters>(MeasurementParameters.FromXml(parameters.GetXml()));

            Assert.Equal(parameters.GetXml(), read.GetXml());
        }
    }
}
