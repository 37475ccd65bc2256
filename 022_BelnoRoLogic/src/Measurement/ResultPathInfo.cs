/*
 * Builds and parses the locations where an analysis writes its result files. A path is the storage
 * directory, then a sanitized per-battery folder unless the single-output-directory setting is on,
 * then a name made of the start time and a zero-padded analysis counter. Constructing an instance
 * creates any missing directories. Parse turns an existing result file path back into an instance
 * by reading that name.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using BelnoRo.Core;
using BelnoRo.Core.Logic;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Windows;

namespace BelnoRo.Logic.Measurement
{
  public class ResultPathInfo : IResultPathInfo
  {
    #region Const / Readonly

    private const string NoSerialDirectory = "No Serial";

    #endregion


    #region Constructor

    /// <summary>
    /// The folder name falls back from the trimmed battery serial to the trimmed customer name to
    /// the fixed no-serial name, skipping each null, empty or whitespace value.
    /// </summary>
    internal ResultPathInfo(string analysisResultPath, IAnalysisParameters parameters, DateTime startTime, int analysisCount)
      : this(analysisResultPath, !string.IsNullOrWhiteSpace(parameters.BatterySerial) ? parameters.BatterySerial.Trim() : !string.IsNullOrWhiteSpace(parameters.CustomerName) ? parameters.CustomerName.Trim() : NoSerialDirectory, startTime, analysisCount)
    {
    }

    private ResultPathInfo(string analysisResultPath, string dirName, DateTime startTime, int analysisCount)
    {
      StorageDirectory = analysisResultPath;
      BatteryDirectory = dirName;
      FilePrefix = startTime.ToString("yyyyMMdd_HHmmss");
      AnalysisCount = analysisCount;

      // The name passes through PathSanitizer with '_' as the replacement character before any
      // path below is built from it.
      BatteryDirectory = PathSanitizer.SanitizeDirectoryName(BatteryDirectory, '_');

      // Directories are created parent first. When the single-directory setting is on,
      // OutputDirectory equals StorageDirectory, so the third call finds it already present.
      TryCreateResultDirectory(Settings.Current.AnalysisResultsFolder); // provided setting
      TryCreateResultDirectory(StorageDirectory); // subdir of last folder
      TryCreateResultDirectory(OutputDirectory);  // subdirs
    }

    private static void TryCreateResultDirectory(string directory)
    {
      if (!Directory.Exists(directory))
      {
        Utils.CreatePublicDirectory(directory, true);
      }
    }

    #endregion


    #region Methods

    public string CreateFilePath(string extension)
    {
      return CreateCustomFilePath(FullFilePrefix + "." + extension);
    }

    public string CreateCustomFilePath(string fileName)
    {
      return Settings.Current.SingleOutputDirectory ? Path.Combine(StorageDirectory, fileName) : Path.Combine(StorageDirectory, BatteryDirectory, fileName);
    }

    #endregion


    #region Properties

    public string StorageDirectory { get; }

    public string BatteryDirectory { get; }

    public string FilePrefix { get; }

    public int AnalysisCount { get; }

    public string FullFilePrefix
    {
      // The counter is padded to at least three digits, so count 7 gives prefix_007. Counts from 0
      // to 999 round-trip through Parse, whose counter group reads exactly three digits.
      get { return Utils.Format("{0}_{1:000}", FilePrefix, AnalysisCount); }
    }

    public string OutputDirectory => Settings.Current.SingleOutputDirectory ? StorageDirectory : Path.Combine(StorageDirectory, BatteryDirectory);

    /// <summary>
    /// Only spaces are escaped.
    /// </summary>
    public string WebOutputDirectory => OutputDirectory.Replace(" ", "%20");

    public string FullPath => Settings.Current.SingleOutputDirectory ? Path.Combine(StorageDirectory, FullFilePrefix) : Path.Combine(StorageDirectory, BatteryDirectory, FullFilePrefix);

    #endregion


    #region Object Overrides

    public override string ToString()
    {
      return Utils.Format("ResultPathInfo: {0}", FullPath);
    }

    #endregion


    #region Object Creation

    private static readonly Regex FileNameParser = new Regex("(?<year>[0-9]{4})(?<month>[0-9]{2})(?<day>[0-9]{2})_(?<hours>[0-9]{2})(?<minutes>[0-9]{2})(?<seconds>[0-9]{2})_(?<cycles>[0-9]{3})", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static IResultPathInfo Parse(string path)
    {
      string fileName = Path.GetFileNameWithoutExtension(path);
      string dirname = Path.GetDirectoryName(path);
      // With the single-directory setting the file sits directly in the storage directory, so the
      // battery folder cannot be recovered and the no-serial name is used. Otherwise the parent
      // folder is the battery folder and its parent is the storage directory. The setting in force
      // at parse time decides which layout is assumed.
      string dir = Settings.Current.SingleOutputDirectory ? NoSerialDirectory : Path.GetFileName(dirname);
      string analysisDir = Settings.Current.SingleOutputDirectory ? dirname : Path.GetDirectoryName(dirname);

      if (fileName == null || dir == null) throw new Exception("Failed to get all folder information");

      // The pattern is not anchored, so the timestamp and counter may sit anywhere in the file
      // name.
      Match match = FileNameParser.Match(fileName);
      if (match.Groups.Count <= 1) throw new FormatException("The given file format is not known");

      int year = int.Parse(match.Groups["year"].Value);
      int month = int.Parse(match.Groups["month"].Value);
      int day = int.Parse(match.Groups["day"].Value);
      int hour = int.Parse(match.Groups["hours"].Value);
      int minute = int.Parse(match.Groups["minutes"].Value);
      int second = int.Parse(match.Groups["seconds"].Value);
      int analyseCounter = int.Parse(match.Groups["cycles"].Value);

      // Impossible date parts such as month 13 make the DateTime constructor throw, and the
      // private constructor also recreates any missing directories.
      return new ResultPathInfo(analysisDir, dir, new DateTime(year, month, day, hour, minute, second), analyseCounter);
    }

    #endregion

  }
}
