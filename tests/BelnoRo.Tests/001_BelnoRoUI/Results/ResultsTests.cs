using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Tests.StorageApi;
using Xunit;

namespace BelnoRo.Tests.UI.Results
{
    /// <summary>
    /// The results folder of the class's tests, and the measurement that the first of them runs;
    /// deleted with the files the tests wrote beside it.
    /// </summary>
    public sealed class ResultsFolder : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "BelnoRo results " + Guid.NewGuid().ToString("N"));

        public string ResultFile { get; set; }

        public void Dispose()
        {
            foreach (var entry in Directory.GetFileSystemEntries(Path.GetTempPath(), Path.GetFileName(Folder) + "*"))
                if (Directory.Exists(entry))
                    Directory.Delete(entry, true);
                else
                    File.Delete(entry);
        }
    }

    /// <summary>
    /// What becomes of a finished measurement: one short measurement, run once on the demo analyzer
    /// from the start dialog of the shared program, into a results folder of this class.
    /// </summary>
    [Collection("Demo program")]
    public class ResultsTests : IClassFixture<ResultsFolder>, IDisposable
    {
        private readonly string _folder;
        private readonly string _resultFile;
        private readonly ResultsRunner _runner;
        private readonly object[] _settings;

        public ResultsTests(DemoProgramFixture fixture, ResultsFolder folder)
        {
            _runner = fixture.Runner<ResultsRunner>();
            _folder = folder.Folder;
            _settings = _runner.UseResultsFolder(_folder);
            _resultFile = folder.ResultFile ?? (folder.ResultFile = _runner.RunShortMeasurement(180000));
        }

        public void Dispose() => _runner.RestoreSettings(_settings);

        private string Temp(string name) => _folder + " " + name;

        [Fact]
        public void TheFinishedMeasurementIsStoredWithItsPdfReportAndCsvRow()
        {
            Assert.StartsWith(_folder, _resultFile);
            Assert.True(File.Exists(_resultFile));
            Assert.StartsWith("%PDF", File.ReadAllText(Path.ChangeExtension(_resultFile, ".pdf")));
            var rows = File.ReadAllLines(Path.Combine(_folder, "measurements.csv"));
            Assert.Equal(2, rows.Length);
            Assert.Contains("DemoAnalyzer", rows[1]);
        }

        [Fact]
        public void AllMeasurementsListsTheFinishedMeasurement()
        {
            _runner.Click("allMeasurementsToolStripMenuItem");

            Assert.Contains(_resultFile, _runner.ListedMeasurements());
        }

        [Fact]
        public void FileOpenOpensTheResultAndPutsItInTheRecentFiles()
        {
            Assert.Equal(_resultFile, _runner.OpenResult(_resultFile));
            Assert.Equal(_resultFile, _runner.RecentFiles(_resultFile)[0]);
        }

        [Fact]
        public void TheOpenedResultShowsInItsTabAndClosingTheTabLeavesTheProgramRunning()
        {
            _runner.OpenResult(_resultFile);
            var opened = _runner.SelectedTab();

            _runner.CloseSelectedTab();

            Assert.True(opened.Shown, opened.Text);
            var after = _runner.SelectedTab();
            Assert.Equal(opened.Count - 1, after.Count);
            Assert.True(after.Text == null || after.Shown, after.Text);
        }

        [Fact]
        public void SaveAsStoresTheOpenedResultUnderTheNewName()
        {
            var target = Temp("saved" + Path.GetExtension(_resultFile));
            _runner.OpenResult(_resultFile);

            Assert.Null(_runner.SaveThrough("saveToolStripMenuItem", "saveResultFileDialog", target, DialogResult.OK));
            Assert.True(File.Exists(target));
        }

        [Fact]
        public void MakePdfWritesTheReportThroughThePdfPlugin()
        {
            var target = Temp("report.pdf");
            _runner.OpenResult(_resultFile);

            Assert.NotNull(_runner.SaveThrough("makePDFToolStripMenuItem", "savePDFFileDialog", target, DialogResult.No));
            Assert.StartsWith("%PDF", File.ReadAllText(target));
        }

        [Fact]
        public void PrintReportsThatNoPdfReaderIsInstalled()
        {
            _runner.OpenResult(_resultFile);
            _runner.Click("printReportToolStripMenuItem");

            Assert.NotNull(_runner.LogLine("File " + Path.GetFileNameWithoutExtension(_resultFile) + ": Couldn't print PDF report"));
        }

        [Fact]
        public void TheBackupPluginCopiesTheResultsFolder()
        {
            var destination = Temp("backup");

            var copied = _runner.BackupTo(destination);

            Assert.Contains(destination + _resultFile.Substring(_folder.Length), copied);
        }

        [Fact]
        public void UploadToManufacturerStoresTheResultOnTheWebDavServer()
        {
            using (var server = new WebDavServer("workshop", "secret"))
            {
                var company = _runner.CompanyInformation(new[] { "Results Test Co", "results@example.org", "https://example.org" });
                var profiles = _runner.UseStorageProfile("Manufacturer", server.Url, "workshop", "secret");
                try
                {
                    _runner.OpenResult(_resultFile);
                    var message = _runner.Upload();

                    Assert.True(message.Contains(Path.GetFileName(_resultFile)), message);
                    Assert.True(File.Exists(Path.Combine(server.Root, "Results Test Co", Path.GetFileName(_resultFile))), message);
                }
                finally
                {
                    _runner.RestoreStorageProfiles(profiles);
                    _runner.CompanyInformation(company);
                }
            }
        }
    }
}
