/*
 * Keeps a process-wide list of measurement result files, persisted as a gzip-compressed serialized
 * file with a .bak copy beside it. Init runs first: it loads the plugins, reads the gzip file or
 * else the uncompressed one, and refreshes the list when the list reports it needs an update. Each
 * change through RegisterOutputFile or RemoveFile sorts the list and rewrites the file. Every
 * write first copies the current file to the backup, so a failed read or write can restore it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic.Measurement.Results
{
  public static class MeasurementFileDB
  {
    /// <summary>
    /// Each successful deserialization replaces this list as a whole rather than filling it.
    /// </summary>
    public static MeasurmentFileList InfoList = new MeasurmentFileList();

    private const int MaximumHistoryLength = 5000;
    private static readonly string BackupFile = ApplicationSettings.MeasurementDBFileGzip + ".bak";

    public static void Init(IProgressMonitor monitor)
    {
      SettingsHandler settings = new SettingsHandler(Settings.Current);

      // need those temp values to get information about the available plugins (LoadMeasurementFileHandler might depend on the plugins)
      PluginManager.GetBMSPlugins(settings);
      PluginManager.GetMeasurmentPlugins();
      PluginManager.GetAdvancedMeasurementPlugins();

      // The gzip file takes precedence. The uncompressed file is read only when no gzip file
      // exists, and OpenRawFile then saves it as gzip.
      if (File.Exists(ApplicationSettings.MeasurementDBFileGzip)) OpenGzippedFile();
      else if (File.Exists(ApplicationSettings.MeasurementDBFile)) OpenRawFile();

      // If neither file exists, the list created at startup stays in place and its NeedsUpdate
      // alone decides whether it is refreshed.
      if (InfoList == null || !InfoList.NeedsUpdate)
      {
        if (monitor != null) monitor.Done();
        return;
      }

      InfoList.Update(monitor);
      SaveFile();

      if (monitor != null) monitor.Done();
    }

    private static void OpenRawFile()
    {
      string text = File.ReadAllText(ApplicationSettings.MeasurementDBFile);
      DeserializeFileList(text);

      SaveFile();
    }

    private static void OpenGzippedFile(bool retry = false)
    {
      try
      {
        using (GZipStream zipper = new GZipStream(File.OpenRead(ApplicationSettings.MeasurementDBFileGzip), CompressionMode.Decompress))
        using (StreamReader reader = new StreamReader(zipper))
        {
          string text = reader.ReadToEnd();
          // With rethrow set, deserialization errors reach the catch below, so a corrupt file also
          // triggers the backup restore.
          DeserializeFileList(text, true);
        }
      }
      catch (Exception ex)
      {
        Logger.Log(Source.Database, ex, "MeasurementFileDB open");
        // The retry flag limits this to one restore from the backup and one second attempt. If
        // that also fails, the exception is only logged and the previous list is kept.
        if (retry == false)
        {
          Utils.TryCopyFile(BackupFile, ApplicationSettings.MeasurementDBFileGzip, true);
          OpenGzippedFile(true);
        }
      }
    }

    private static void DeserializeFileList(string text, bool rethrow = false)
    {
      try
      {
        MeasurmentFileList list = text.Deserialize<MeasurmentFileList>();
        InfoList = list;
        InfoList.Sort();
        // The list is sorted before being trimmed to 5000 entries, so Trim works on the ordered
        // list.
        InfoList.Trim(MaximumHistoryLength);
      }
      catch (Exception ex)
      {
        Logger.Log(Source.Database, ex, "MeasurementFileDB deserialize");
        if (rethrow) throw;
      }
    }

    internal static bool RegisterOutputFile(IBatterySlot slotInfo, string outputFile)
    {
      try
      {
        InfoList.Add(new MeasurmentFileInfo(slotInfo, outputFile));
        InfoList.Sort();
        SaveFile();
        return true;
      }
      catch (Exception ex)
      {
        Logger.Log(Source.Global, ex, "Failed to add measurement to the measurement database");
      }

      return false;
    }

    private static void SaveFile()
    {
      // The backup is taken before File.Create truncates the gzip file. If the write fails, the
      // catch copies the backup back, returning the file on disk to its state before this save.
      Utils.TryCopyFile(ApplicationSettings.MeasurementDBFileGzip, BackupFile, true);

      try
      {
        using (FileStream file = File.Create(ApplicationSettings.MeasurementDBFileGzip))
        using (GZipStream zipper = new GZipStream(file, CompressionMode.Compress))
        using (StreamWriter writer = new StreamWriter(zipper))
        {
          writer.Write(InfoList.Serialize());
        }

        Utils.AddFullAccessToEveryone(ApplicationSettings.MeasurementDBFileGzip);
      }
      catch (Exception ex)
      {
        Logger.Log(Source.Database, ex, "MeasurementFileDB save file");
        Utils.TryCopyFile(BackupFile, ApplicationSettings.MeasurementDBFileGzip, true);
      }
    }

    public static void RemoveFile(string filePath)
    {
      // The lookup is an exact, case-sensitive comparison of path strings.
      MeasurmentFileInfo fileInfo = InfoList.InfoList.FirstOrDefault(x=>x.FilePath == filePath);
      InfoList.Remove(fileInfo);
      InfoList.Sort();
      SaveFile();
    }
  }
}
