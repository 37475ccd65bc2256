/*
 * Supplies result storage locations: directories, a file prefix, and functions that build file
 * paths from an extension or a file name.
 */
namespace BelnoRo.Core.Logic
{
	public interface IResultPathInfo
	{
		string CreateFilePath(string extension);

		string CreateCustomFilePath(string fileName);

		string StorageDirectory { get; }

		string BatteryDirectory { get; }

		string OutputDirectory { get; }

		string WebOutputDirectory { get; }

		string FilePrefix { get; }

		#region properties
		int AnalysisCount { get; }

		string FullFilePrefix { get; }

		string FullPath { get; }
		#endregion
	}
}
