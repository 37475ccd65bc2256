/*
 * Guards startup against a corrupt per-user configuration file. When the config opens, it is
 * copied to a .bak file beside it. When opening throws ConfigurationErrorsException, the user is
 * told and the broken file is deleted. The backup is then moved into its place, and the
 * application restarts itself with /CCR and exits. On that second start, the /CCR argument changes
 * the message to say the backup was corrupt too. A false result means the restart has been
 * launched and Application.Exit has been called.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BelnoRo.Core.Windows
{
    public static class ConfigurationFixer
    {
        public static bool BackupOrFixUserConfig(string[] startArguments)
        {
            try
            {
                var userConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                if (userConfig.HasFile)
                {
                    CreateBackup(userConfig.FilePath);
                }

                return true;
            }
            catch (ConfigurationErrorsException ex)
            {
                // The restart marker separates the two passes: a failure after a restore means the
                // backup itself was corrupt.
                var message = startArguments.Contains(ApplicationRestartedArgument) 
                    ? "The user interface backup-file is corrupted as well, the default application configuration will be used after the next restart." 
                    : "The user interface configuration file is corrupted, the application will restore the last backed-up file and restart the application.";

                message += "\r\n\r\nException: " + ex.GetType().Name + "\r\nMessage:   " + ex.Message;
                MessageBox.Show(message, "User Configuration Corrupted", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // ex.Filename is the file that failed to load, so exactly that file is deleted and
                // then restored.
                File.Delete(ex.Filename);
                RestoreBackup(ex.Filename);
                Process.Start(Assembly.GetEntryAssembly().Location, ApplicationRestartedArgument);
                Application.Exit();

                return false;
            }
        }

        private static void CreateBackup(string sourceFile)
        {
            try
            {
                string backupConfig = sourceFile + ".bak";
                // Overwrites the previous backup, so the .bak holds the last config that opened
                // without error.
                File.Copy(sourceFile, backupConfig, true);
            }
            catch (System.Exception)
            {
                // Oh well, we don't care but we don't want to crash
            }
        }

        private static void RestoreBackup(string sourceFile)
        {
            try
            {
                var backup = sourceFile + ".bak";
                if (File.Exists(backup))
                {
                    // The backup is moved rather than copied. A second failure therefore finds no
                    // .bak, and the default configuration is used.
                    File.Move(backup, sourceFile);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Restore failed we will use the default configuration.\r\n\r\nException:  " + ex.GetType().Name + "\r\nMessage:    " + ex.Message, "Configuration Restore Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public const string ApplicationRestartedArgument = "/CCR";
    }
}
