using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Logging;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic.Services.ProfileStorage
{
    /// <summary>
    /// Installs the battery profiles of the profile package (Settings.ProfileUpdateFile,
    /// profiles.zip in the settings folder) that are not installed yet; BatteryDB picks them up
    /// from its folder.
    /// </summary>
    public static class ProfileDB
    {
        public static void Initialize(IProgressMonitor monitor)
        {
            try
            {
                Rebuild(monitor);
            }
            catch (Exception e)
            {
                Logger.Log(Source.Settings, e, "Failed to install the battery profiles of the profile package");
                monitor?.Done();
            }
        }

        /// <summary>
        /// True when the package held profiles that were not installed yet.
        /// </summary>
        public static bool Rebuild(IProgressMonitor monitor)
        {
            var installed = 0;
            if (File.Exists(Settings.ProfileUpdateFile))
            {
                using (var package = ZipFile.OpenRead(Settings.ProfileUpdateFile))
                {
                    var profiles = package.Entries.Where(e => e.Name.EndsWith(Settings.Current.BatteryParameterExtension, StringComparison.OrdinalIgnoreCase)).ToArray();
                    monitor?.SetStepCount(profiles.Length);
                    foreach (var profile in profiles)
                    {
                        monitor?.Step(profile.Name);
                        var target = Path.Combine(Settings.Current.BatteryParametersFolder, profile.Name);
                        if (File.Exists(target))
                            continue;
                        profile.ExtractToFile(target);
                        installed++;
                    }
                }
            }

            monitor?.Done();
            return installed > 0;
        }
    }
}
