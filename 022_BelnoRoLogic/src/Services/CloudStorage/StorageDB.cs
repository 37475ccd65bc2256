using System;
using System.IO;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Logic.Preferences;
using BelnoRo.StorageApi;

namespace BelnoRo.Logic.Services.CloudStorage
{
    /// <summary>
    /// The storage profiles results can be uploaded to ("Upload to manufacturer"): the WebDAV
    /// servers listed in the settings folder's storage file (Settings.WebStorageFile, the XML of a
    /// WebDavSettingsFile). Loaded once at start; an absent file means no profiles.
    /// </summary>
    public static class StorageDB
    {
        private static volatile WebDavSettingsFile _profiles = new WebDavSettingsFile();

        public static void Initialize(IProgressMonitor monitor)
        {
            monitor?.SetStepCount(1);
            try
            {
                if (File.Exists(Settings.WebStorageFile))
                    _profiles = Settings.WebStorageFile.DeserializesFromFile<WebDavSettingsFile>(FileMode.Open) ?? new WebDavSettingsFile();
            }
            catch (Exception e)
            {
                Logger.Log(Source.CloudStorage, e, "Failed to load the storage profiles");
            }
            finally
            {
                monitor?.Step(Settings.WebStorageFile);
                monitor?.Done();
            }
        }

        public static string[] GetStorageProfilesNames()
        {
            return _profiles.Settings.Select(s => s.Name).ToArray();
        }

        internal static WebDavSettings GetStorageProfile(string name)
        {
            return _profiles.Settings.FirstOrDefault(s => s.Name == name);
        }
    }
}
