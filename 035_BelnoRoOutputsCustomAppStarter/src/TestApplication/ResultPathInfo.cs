/*
 * Builds fixed paths from constants: FullPath is "D:\Output\TestBattery\", and CreateFilePath
 * appends the prefix, a three-digit analysis count and the extension.
 */
using BelnoRo.Core.Logic;
// ReSharper disable UnassignedGetOnlyAutoProperty

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class ResultPathInfo : IResultPathInfo
    {
        public string CreateFilePath(string extension)
        {
            // With extension "pdf" this gives "D:\Output\TestBattery\yyyymmdd_hhMMss__001.pdf".
            // The prefix pattern is used literally, and its trailing "_" plus the format's "_"
            // give a double underscore.
            return  FullPath + FullFilePrefix + "." + extension;
        }

        public string CreateCustomFilePath(string fileName)
        {
            return FullPath + fileName;
        }

        public string StorageDirectory => "D:\\";

        public string BatteryDirectory => "TestBattery";

        public string OutputDirectory => "Output";

        public string WebOutputDirectory => FullPath;

        public string FilePrefix => "yyyymmdd_hhMMss_";

        public string FullFilePrefix => string.Format("{0}_{1:D3}", FilePrefix, AnalysisCount);

        public string FullPath => StorageDirectory + OutputDirectory + "\\" + BatteryDirectory + "\\";

        public int AnalysisCount { get; } = 1;
    }
}
