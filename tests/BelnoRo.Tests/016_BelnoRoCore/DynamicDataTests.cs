using System.IO;
using System.Linq;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Logic.Measurement;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class DynamicDataTests
    {
        [Fact]
        public void APointStampedAfterMoreThan25DaysReadsBackFromTheResultStore()
        {
            var path = Path.GetTempFileName();
            try
            {
                using (var database = new AnalysisDatabase(path, false, true, null))
                {
                    var description = new DynamicDataDescription(DynamicDataTypes.Voltage, "BMS") { ID = 1, XMustBeSetByApplication = true };
                    database.Add(new IDynamicDataDescription[] { description });
                    var point = DynamicData.CreateFromOrigin(description, 41.5);
                    // 35 days of analysis, in milliseconds
                    point.RawXValue = 3024000000;
                    database.Add(new IDynamicData[] { point });

                    var read = database.GetDynamicDataPointList().Single();
                    Assert.Equal(new[] { 3024000000, 41.5 }, new[] { read.XValue, read.YValue });
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
