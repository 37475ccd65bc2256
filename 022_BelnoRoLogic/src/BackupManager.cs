using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic
{
    /// <summary>
    /// Static manager for the various backup plugins
    /// </summary>
    public static class BackupManager
    {
        private static volatile bool _initialized = false;

        /// <summary>
        /// Runs on first use of the class, such as the first call to Start, so the exit and
        /// settings handlers are registered only from then on.
        /// </summary>
        static BackupManager()
        {
            if (_initialized)
                return;
            else
                _initialized = true;

            // Add event handler for application-exit event
            Application.ApplicationExit += Application_ApplicationExit;

            // Deserialize SSD parameters if they are available
            PersistentVariableHandler.Load();

            // Load all backup plugins
            LoadBackupPlugins();

            // Add event handler for settings-changed event
            GlobalEventManager.RegisterCallback(ActionEvents.SettingsChanged, Settings_SettingsChanged);
        }

        private static void LoadBackupPlugins()
        {
            // Get reference to the Settings object
            SettingsHandler shandle = new SettingsHandler(Settings.Current);

            // Each plugin receives only the settings stored under its own GUID.
            foreach (IBackupPlugin splugin in PluginManager.GetBackupPlugins())
            { 
                // Process the settingsXML
                splugin.ParseSettingsXML(shandle.GetSettingsForGUID(splugin.SettingsGUID));
            }
        }

        /// <summary>
        /// Updates the backup path in all known backup plugins
        /// </summary>
        private static void Settings_SettingsChanged(object sender, EventArgs args)
        {
            // Update all BackupPaths in all loaded backup plugins
            foreach (IBackupPlugin plugin in PluginManager.GetBackupPlugins())
            {
                // Keeps every plugin writing to the results folder after the user changes it.
                plugin.BackupPath = Settings.Current.AnalysisResultsFolder;
            }
        }

        /// <summary>
        /// Starts all backup plugins (which is kind of a bad choice of words, because
        /// it really does nothing but update the analysis path in each plugin, and then
        /// flush it to save the analysis results (or at least, flush the write-buffer).
        /// </summary>
        public static void Start()
        {
            // The path is assigned before Start so each plugin starts with the current results
            // folder.
            foreach (IBackupPlugin splugin in PluginManager.GetBackupPlugins())
            {
                // Update backup path
                splugin.BackupPath = Settings.Current.AnalysisResultsFolder;

                // Start/flush the backup plugin, which will contain all the serious logic, probably
                splugin.Start();
            }
        }

        /// <summary>
        /// Stop all backup plugins (so that write-buffers are flushed to disk).
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs args)
        {
            foreach (IBackupPlugin splugin in PluginManager.GetBackupPlugins())
            {
                // Called once per plugin when the application exits, so buffered backup data is
                // written before the process ends.
                splugin.Stop();
            }
        }
    }
}
