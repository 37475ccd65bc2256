using System.IO;
using System.IO.Compression;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.Logic.Preferences;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    public class MeasurementFileDBTests
    {
        [Fact]
        public void AResultsDatabaseThatNoLongerReadsAsAListIsReadFromItsBackup()
        {
            var kept = new MeasurmentFileList { DatabaseVersion = 2 };
            kept.InfoList.Add(new MeasurmentFileInfo { FilePath = "kept.bat", Name = "Kept" });
            WriteGzip(ApplicationSettings.MeasurementDBFileGzip + ".bak", kept.Serialize());
            WriteGzip(ApplicationSettings.MeasurementDBFileGzip, "<MeasurmentFileList><InfoList>");

            MeasurementFileDB.Init(null);

            Assert.Equal("Kept", Assert.Single(MeasurementFileDB.InfoList.InfoList).Name);
        }

        private static void WriteGzip(string path, string text)
        {
            using (var writer = new StreamWriter(new GZipStream(File.Create(path), CompressionMode.Compress)))
                writer.Write(text);
        }
    }
}
