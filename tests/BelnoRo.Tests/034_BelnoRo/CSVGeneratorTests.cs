using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Outputs.CSVGenerator;
using Xunit;

namespace BelnoRo.Tests.CSVOutput
{
    /// <summary>
    /// The plug-in as 022 AnalysisResults.SaveCompleted calls it: ProcessResultData(logger, parameters,
    /// the finished results, their ResultPathInfo, settings handler).
    /// </summary>
    public class CSVGeneratorTests : IDisposable
    {
        private readonly string _storage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly CSVGenerator _plugin = new CSVGenerator();

        private readonly IResultData _results = Fake<IResultData>.With(new Dictionary<string, object>
        {
            ["Name"] = "Run 1", ["MeasuredDischargeCapacity"] = 12.0, ["MeasuredDischargeEnergy"] = 444.0,
            ["MaxChargeVoltage"] = 42.0, ["MinDischargeVoltage"] = 30.0, ["ChargeDuration"] = TimeSpan.FromSeconds(5445.8),
            ["GetAverageImpedance"] = 120.0,
            ["SlotMessageLog"] = new List<LogMessage>
            {
                new LogMessage(1, MessageType.Info, "Charge", TimeSpan.Zero, "started"),
                new LogMessage(2, MessageType.Warning, "Discharge", TimeSpan.Zero, "current limited"),
            },
            ["ValidateWithParameters"] = Fake<IOverallAnalysisResult>.With(new Dictionary<string, object>
            {
                ["PassedCapicityTest"] = true, ["PassedEnergyTest"] = false, ["PassedOverall"] = false,
            }),
        });

        public CSVGeneratorTests()
        {
            Directory.CreateDirectory(Path.Combine(_storage, "SN-42"));
            Assert.True(_plugin.ParseSettingsXML(new CSVSettings { FileName = "battery.csv" }.GetXML()));
        }

        public void Dispose() => Directory.Delete(_storage, true);

        private bool Process(string serial) => _plugin.ProcessResultData(Fake<ILogger>.With(new Dictionary<string, object>()),
            Fake<IAnalysisParameters>.With(new Dictionary<string, object>
            {
                ["BatterySerial"] = serial, ["ChargerSerial"] = "C-7", ["TesterIdentification"] = "BA1000-0001",
                ["BatteryParams"] = Fake<IBatteryParameters>.With(new Dictionary<string, object>
                {
                    ["ModelName"] = "BX-36", ["RatedCapicity"] = 13f, ["RatedEnergy"] = 470f, ["MinimumVoltage"] = 29f,
                }),
                ["ChargerParams"] = Fake<IChargerParameters>.With(new Dictionary<string, object> { ["ModelName"] = "CH-4", ["OutputVoltage"] = 42f }),
            }),
            _results,
            Fake<IResultPathInfo>.With(new Dictionary<string, object>
            {
                ["StorageDirectory"] = _storage, ["FilePrefix"] = "20240102_030405",
                ["CreateCustomFilePath"] = (Func<object[], object>)(args => Path.Combine(_storage, "SN-42", (string)args[0])),
            }),
            null);

        private Dictionary<string, string> LastRow(string file)
        {
            var lines = File.ReadAllLines(file);
            Assert.Equal(string.Join("\t", CSVGenerator._columns), lines[0]);
            var fields = lines.Last().Split('\t');
            Assert.Equal(CSVGenerator._columns.Length, fields.Length);
            return CSVGenerator._columns.Zip(fields, (column, field) => new { column, field }).ToDictionary(p => p.column, p => p.field);
        }

        [Fact]
        public void FinishedResultGoesAsOneRowIntoTheTestFileAndMeasurementsCsv()
        {
            Assert.True(Process("SN-42"));

            foreach (var file in new[] { Path.Combine(_storage, "SN-42", "battery.csv"), Path.Combine(_storage, "measurements.csv") })
            {
                Assert.Equal(2, File.ReadAllLines(file).Length);
                var row = LastRow(file);
                Assert.Equal(new[] { "BX-36", "SN-42", "CH-4", "C-7", "\"Run 1\"" }, new[] { row["BatteryModel"], row["BatterySerial"], row["ChargerModel"], row["ChargerSerial"], row["Name"] });
                Assert.Equal(new[] { "12", "13", "PASS", "444", "470", "FAIL", "120", "42", "30", "29", "5445", "FAIL", "BA1000-0001" },
                    new[] { "MeasuredDischargeCapacity", "RatedCapacity", "PassedCapacityTest", "MeasuredDischargeEnergy", "RatedEnergy", "PassedEnergyTest",
                        "AverageImpedance", "ChargeEndVoltage", "CutOffVoltage", "RatedCutOffVoltage", "ChargeDuration", "PassedOverall", "Tester" }.Select(c => row[c]));
                Assert.Equal("\"'Discharge - current limited'\"", row["Errors/Warnings"]);
            }
        }

        [Fact]
        public void OldHeaderIsRotatedToBakWithItsColumnCount()
        {
            string measurements = Path.Combine(_storage, "measurements.csv");
            File.WriteAllText(measurements, "A\tB\tC\nold\n");

            Assert.True(Process("SN-42"));

            Assert.Equal("A\tB\tC\nold\n", File.ReadAllText(measurements + ".bak.3"));
            Assert.Equal(2, File.ReadAllLines(measurements).Length);
            Assert.Equal("SN-42", LastRow(measurements)["BatterySerial"]);
        }

        [Fact]
        public void WithoutSerialTheTestFileIsNamedAfterTheFilePrefix()
        {
            Assert.True(Process(""));

            Assert.Equal("", LastRow(Path.Combine(_storage, "SN-42", "20240102_030405.csv"))["BatterySerial"]);
            Assert.False(File.Exists(Path.Combine(_storage, "SN-42", "battery.csv")));
        }
    }
}
