using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Outputs.CustomAppStarter;
using BelnoRo.Outputs.CustomAppStarter.GUI;
using BelnoRo.Outputs.CustomAppStarter.Settings;
using Xunit;

namespace BelnoRo.Tests.CustomApps
{
    /// <summary>
    /// The plug-in as 022 AnalysisResults.SaveCompleted calls it, starting /bin/sh with a script that
    /// writes the arguments it receives, one a line, into a file.
    /// </summary>
    public class CustomAppStarterTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public CustomAppStarterTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private string[] Run(params string[] arguments)
        {
            var plugin = new CustomAppStarter();
            string output = Path.Combine(_dir, "args.txt");
            var script = new[] { "-c", $"printf '%s\\n' \"$@\" > '{output}.tmp' && mv '{output}.tmp' '{output}'", "sh" };
            Assert.True(plugin.ParseSettingsXML(new CustomAppSettings
            {
                Applications = new List<AppSettings>
                {
                    new AppSettings { Name = "missing", ApplicationPath = Path.Combine(_dir, "none") },
                    new AppSettings { Name = "shell", ApplicationPath = "/bin/sh", ApplicationArguments = [.. script, .. arguments] },
                },
            }.GetXML()));

            Assert.True(plugin.ProcessResultData(Fake<ILogger>.With(new Dictionary<string, object>()),
                Fake<IAnalysisParameters>.With(new Dictionary<string, object> { ["TesterIdentification"] = "BA1000-0001", ["TesterChannel"] = "A" }),
                Fake<IResultData>.With(new Dictionary<string, object>
                {
                    ["MeasuredDischargeCapacity"] = 9.96, ["MeasuredDischargeEnergy"] = 359.6, ["MinDischargeVoltage"] = 32.4,
                    ["ValidateWithParameters"] = Fake<IOverallAnalysisResult>.With(new Dictionary<string, object> { ["PassedOverall"] = false }),
                }),
                Fake<IResultPathInfo>.With(new Dictionary<string, object> { ["CreateFilePath"] = (Func<object[], object>)(a => "/results/SN 42/20240102_030405_001." + a[0]) }),
                null));

            for (int i = 0; i < 100 && !File.Exists(output); i++) Thread.Sleep(100);
            return File.ReadAllLines(output);
        }

        [Fact]
        public void ConfiguredAppIsStartedWithTheResultTagsFilledIn()
        {
            Assert.Equal(new[] { "/results/SN 42/20240102_030405_001.pdf", "/results/SN 42/20240102_030405_001.bctdata", "/results/SN 42/20240102_030405_001.csv",
                "BA1000-0001", "A", "-1", "10.0", "360", "32.40", "--channel=A" },
                Run("{report_pdf}", "{report_bctdat}", "{report_csv}", "{device_id}", "{channel_id}", "{success}", "{capacityAh}", "{capacityWh}", "{cutOffVoltage}", "--channel={channel_id}"));
        }

        [Fact]
        public void QuotesAndTrailingBackslashesReachTheAppInsideOneArgument()
        {
            Assert.Equal(new[] { "say \"hi\" to A", "C:\\dir\\" }, Run("say \"hi\" to {channel_id}", "C:\\dir\\"));
        }

        [Fact]
        public void AppTextFromTheSettingsGridReadsBackArgumentsWithColons()
        {
            var converter = new AppSettingsObjectConverter();
            var text = converter.ConvertToString(new AppSettings { Name = "shell", ApplicationPath = "/bin/sh", ApplicationArguments = new[] { "--log=file:/tmp/run.log", "-v" } });
            Assert.Equal(new[] { "--log=file:/tmp/run.log", "-v" }, ((AppSettings)converter.ConvertFrom(text)).ApplicationArguments);
        }
    }
}
