using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Outputs.PDFGenerator;
using iTextSharp.text.pdf;
using Xunit;

namespace BelnoRo.Tests.PDFOutput
{
    /// <summary>
    /// The plug-in as 022 AnalysisResults calls it: ProcessResultData with the finished results, and
    /// Print for the automatic print-out.
    /// </summary>
    public class PDFReportGeneratorTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly PDFReportGenerator _plugin = new PDFReportGenerator();

        private readonly IAnalysisParameters _parameters = Fake<IAnalysisParameters>.With(new Dictionary<string, object>
        {
            ["BatterySerial"] = "SN-42", ["TesterIdentification"] = "BA1000-0001", ["SoftwareVersion"] = "1.0", ["BasicMeasurment"] = true,
            ["BatteryParams"] = Fake<IBatteryParameters>.With(new Dictionary<string, object> { ["ModelName"] = "BX-36", ["RatedCapicity"] = 13f, ["RatedEnergy"] = 470f }),
            ["ChargerParams"] = Fake<IChargerParameters>.With(new Dictionary<string, object> { ["ModelName"] = "CH-4", ["OutputVoltage"] = 42f }),
            ["MeasurementParams"] = Fake<IMeasurementParameters>.With(new Dictionary<string, object> { ["Name"] = "Full test", ["MustDischarge"] = true, ["TimesRepeatAnalysis"] = 1 }),
        });

        private readonly IResultData _results = Fake<IResultData>.With(new Dictionary<string, object>
        {
            ["Name"] = "Run 1", ["StartTime"] = new DateTime(2024, 1, 2, 3, 4, 5), ["AnalysisCount"] = 1, ["FinishedDischarge"] = true,
            ["MeasuredDischargeCapacity"] = 12.0, ["MeasuredDischargeEnergy"] = 444.0, ["MinDischargeVoltage"] = 30.0,
            ["GetMeasurementData"] = (Func<object[], object>)(args => new List<IMeasurementData>()),
            ["SlotMessageLog"] = new List<LogMessage> { new LogMessage(1, MessageType.Warning, "Discharge", TimeSpan.Zero, "current limited") },
            ["ValidateWithParameters"] = Fake<IOverallAnalysisResult>.With(new Dictionary<string, object> { ["PassedOverall"] = true }),
            ["GetTimeDischargeGraph"] = (Func<object[], object>)(args => Graph((Rectangle)args[0])),
            ["GetCapacityDischargeGraph"] = (Func<object[], object>)(args => Graph((Rectangle)args[0])),
        });

        public PDFReportGeneratorTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private static Bitmap Graph(Rectangle size)
        {
            var graph = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(graph))
            {
                g.Clear(Color.White);
                g.DrawLine(Pens.Blue, 0, size.Height, size.Width, 0);
            }
            return graph;
        }

        [Fact]
        public void ReportOfAFinishedResultHasItsPagesFooterAndGraph()
        {
            string background = Path.Combine(_folder, "background.png");
            Graph(new Rectangle(0, 0, 210, 297)).Save(background);
            Assert.True(_plugin.ParseSettingsXML(new PDFSettings { BackgroundImagePg1 = background, FooterText = "Tested by the bench" }.GetXML()));
            string pdf = Path.Combine(_folder, "SN-42.pdf");
            var pathInfo = Fake<IResultPathInfo>.With(new Dictionary<string, object> { ["CreateFilePath"] = (Func<object[], object>)(args => pdf) });

            Assert.True(_plugin.ProcessResultData(Fake<ILogger>.With(new Dictionary<string, object>()), _parameters, _results, pathInfo, null));

            var reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            Assert.Equal("BelnoRoer Report", reader.Info["Title"]);
            string firstPage = Encoding.ASCII.GetString(reader.GetPageContent(1));
            Assert.Contains("(Page 1 of )Tj", firstPage);
            Assert.Contains("(Tested by the bench)Tj", firstPage);
            // both discharge graphs (as wide in pixels as the page's text area in points) on page 2
            Func<int, int> graphs = page =>
            {
                var pictures = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
                return pictures.Keys.Count(key => ((PdfDictionary)PdfReader.GetPdfObject(pictures.Get(key))).GetAsNumber(PdfName.Width)?.IntValue == 495);
            };
            Assert.Equal(new[] { 0, 2 }, new[] { graphs(1), graphs(2) });
        }

        [Fact]
        public void AutomaticPrintOfAReportOverThePageLimitAsksTheSlotsOperatorFirst()
        {
            Assert.True(_plugin.ParseSettingsXML(new PDFSettings { MaximumNumberOfAutoPages = 1 }.GetXML()));
            string asked = null;
            var done = new ManualResetEventSlim();
            var slot = Fake<IBatterySlotBase>.With(new Dictionary<string, object>
            {
                ["AskOperatorQuestion"] = (Func<object[], object>)(args =>
                {
                    asked = (string)args[0];
                    return Fake<IOperatorQuestion>.With(new Dictionary<string, object> { ["GetResult"] = true });
                }),
                ["LogException"] = (Func<object[], object>)(args => { done.Set(); return null; }),
            });

            Assert.True(_plugin.Print(null, slot, _parameters, _results, true, null));

            Assert.True(done.Wait(TimeSpan.FromMinutes(1)));
            Assert.Equal(BelnoRo.Text.Strings.TitlePageLimitExceeded, asked);
        }
    }
}
