/*
 * Holds the program's settings and the paths of its data files in one static class. The static
 * constructor picks a writable settings folder, derives every file path from it, creates the
 * settings and slot-data folders and loads the settings before any member is used. Loading falls
 * back from the settings file to its backup when the XML can't be parsed, and to fresh defaults
 * otherwise. Saving copies the last file to the backup first and restores it if writing fails.
 * Replacing the settings happens under a lock that hands them to the global plugins, saves them
 * and raises a settings-changed event.
 */
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;

using BelnoRo.Text;
using System.Windows.Forms;

namespace BelnoRo.Logic.Preferences
{
    public static class Settings
    {
        static Settings()
        {
            // The folder is named after the executable's file name without its extension.
            ApplicationSettingsPath = SharedApplicationFolder(Path.GetFileNameWithoutExtension(Application.ExecutablePath));
            SlotDataFolder = Path.Combine(ApplicationSettingsPath, "SlotData");
            DebugPresetsDataFolder = Path.Combine(ApplicationSettingsPath, "DebugPresets");
            LogoPath = Path.Combine(ApplicationSettingsPath, "company_logo.bmp");
            SettingsPath = Path.Combine(ApplicationSettingsPath, "settings.xml");
            SettingsBackupPath = SettingsPath + ".bak";
            LogPath = Path.Combine(ApplicationSettingsPath, "logfile.log");
            AutoCompletionPathForBikes = Path.Combine(ApplicationSettingsPath, "bikes.xml");
            AutoCompletionPathForCustomers = Path.Combine(ApplicationSettingsPath, "customers.xml");
            AutoCompletionPathForDealers = Path.Combine(ApplicationSettingsPath, "dealers.xml");
            WebStorageFile = SettingsOrShippedFile(WebstorageFilename);
            ProfileUpdateFile = SettingsOrShippedFile(ProfileStorageFilename);

            // The fallback folder from LocalApplicationData is not created by
            // SharedApplicationFolder, so this check is what creates it; DebugPresetsDataFolder is
            // not created here.
            if (!Directory.Exists(ApplicationSettingsPath))
            {
                Directory.CreateDirectory(ApplicationSettingsPath);
            }
            if (!Directory.Exists(SlotDataFolder))
                Directory.CreateDirectory(SlotDataFolder);

            // Must run before UpdatePluginSettings, which reads _appSettings.
            Reload();

            // The settings are saved at start-up only when the plugin initialisation returns true.
            if (UpdatePluginSettings())
            {
                Save();
            }
        }

        /// <summary>
        /// The named folder in the shared application data. Mono's (/usr/share) is writable by root
        /// alone: where the folder can't be written, the user's own application data stands in.
        /// </summary>
        static string SharedApplicationFolder(string name)
        {
            string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), name);
            try
            {
                // CreateDirectory does nothing on an existing folder, so only the probe file
                // proves write access. DeleteOnClose removes it when the using block ends. Only an
                // access error falls back; any other exception escapes to the static constructor.
                Directory.CreateDirectory(folder);
                // a folder that root made refuses another user's files
                using (File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                return folder;
            }
            catch (System.UnauthorizedAccessException)
            {
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), name);
            }
        }

        /// <summary>
        /// The named file of the settings folder; where that holds none, the one shipped beside the
        /// program stands in.
        /// </summary>
        static string SettingsOrShippedFile(string name)
        {
            string file = Path.Combine(ApplicationSettingsPath, name);
            string shipped = Path.Combine(Utils.ApplicationPath, name);
            // With a copy in the settings folder, that copy wins. With only a shipped copy, the
            // shipped one is used. With neither, the settings path is returned.
            return File.Exists(file) || !File.Exists(shipped) ? file : shipped;
        }

        static bool UpdatePluginSettings()
        {
            return PluginManager.InitializeGlobalPlugins(_appSettings.GetNewSettingsHandler());
        }

        static readonly string SettingsPath;
        static readonly string SettingsBackupPath;
        static readonly string LogoPath;

        internal const string WebstorageFilename = "Webstorage.bctstore";
        internal const string ProfileStorageFilename = "profiles.zip";
        internal const string ProfileStorageURL = "profiles";

        static readonly object Mutex = new object();
        /// <summary>
        /// Volatile so that readers of Current, who take no lock, see the latest reference stored
        /// by SetNewSettings.
        /// </summary>
        static volatile ApplicationSettings _appSettings;

        public static ApplicationSettings Current
        { get { return _appSettings; } }

        public static void SetNewSettings(ApplicationSettings nw)
        {
            // Serialises replacement, plugin update and save so that two callers can't interleave
            // writes to the settings file.
            lock (Mutex)
            {
                _appSettings = nw;
                // The result is ignored here; the new settings are saved either way.
                UpdatePluginSettings();
                Save();
                GlobalEventManager.Invoke(ActionEvents.SettingsChanged, nw);
            }
        }

        public static string ApplicationSettingsPath { get; }
        public static string SlotDataFolder { get; }
        public static string DebugPresetsDataFolder { get; }
        public static string LogPath { get; }

        public static string AutoCompletionPathForBikes { get; }
        public static string AutoCompletionPathForCustomers { get; }
        public static string AutoCompletionPathForDealers { get; }

        public static string WebStorageFile { get; }
        public static string ProfileUpdateFile { get; }

        public static void SaveCompanyLogo(byte[] logo)
        {
            // The old logo is deleted first, so passing null just removes the logo.
            if (File.Exists(LogoPath)) File.Delete(LogoPath);

            if (logo == null) return;

            try
            {
                using (var fs = Utils.OpenPublicFile(LogoPath, FileMode.Create))
                {
                    // The bytes are written unchanged; GetCompanyLogo later decodes them with
                    // Image.FromFile, so they must be an image format GDI+ can read.
                    fs.BaseStream.Write(logo, 0, logo.Length);
                }
            }
            catch (System.Exception exception)
            {
                // Failure is logged, not thrown.
                Logger.Log(Source.Database, exception, "Failed to save company logo");
            }
        }

        public static Stream GetCompanyLogo()
        {
            if (!HasCompanyLogo) return null;

            var stream = new MemoryStream();
            // Image.FromFile holds the file open until disposed. Copying into memory releases it,
            // so SaveCompanyLogo can later delete the file. The caller owns the returned stream.
            using (var img = Image.FromFile(LogoPath))
            {
                img.Save(stream, ImageFormat.Bmp);
            }
            stream.Position = 0;
            return stream;
        }

        public static bool HasCompanyLogo => File.Exists(LogoPath);

        public static void Save()
        {
            // Keeps the last saved file as the backup before it is overwritten.
            Utils.TryCopyFile(SettingsPath, SettingsBackupPath, true);

            try
            {
                _appSettings.SerializeToFile(SettingsPath, FileMode.Create);
            }
            catch (System.Exception e)
            {
                Logger.Log(Source.GUI, e);
                // Puts the backup back over a half-written file, then rethrows so the caller sees
                // the failure.
                Utils.TryCopyFile(SettingsBackupPath, SettingsPath, true);
                throw;
            }
        }

        private static void Reload()
        {
            try
            {
                try
                {
                    _appSettings = Load(SettingsPath);
                }
                catch (System.Exception exception)
                {
                    // Only an XML parse fault reaches the backup. If loading the backup also
                    // fails, that exception goes to the outer catch.
                    if (exception is System.InvalidOperationException && exception.InnerException is XmlException)
                    {
                        _appSettings = Load(SettingsBackupPath);
                        Utils.TryCopyFile(SettingsBackupPath, SettingsPath, true);
                    }
                    else
                        throw;
                }
            }
            catch (System.Exception exception)
            {
                // A missing settings file, or a missing backup after a parse fault, silently gives
                // defaults. Any other failure is logged and shown to the user before the defaults
                // are used.
                if (!(exception is FileNotFoundException))
                {
                    Logger.Log(Source.GUI, exception, "Settings Parse Fault");
                    MessageBox.Show(exception.Message, Strings.FailedToLoadSettings, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                _appSettings = new ApplicationSettings();
            }
        }

        static ApplicationSettings Load(string path)
        {
            // FileMode.Open makes a missing file fail instead of creating it, which Reload relies
            // on.
            return path.DeserializesFromFile<ApplicationSettings>(FileMode.Open);
        }

        public static string ToXml()
        {
            // Serialises the current settings without touching the settings file.
            return _appSettings.Serialize();
        }
    }
}
