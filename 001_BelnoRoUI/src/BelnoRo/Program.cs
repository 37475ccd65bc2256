/*
 * Starts the desktop application, runs its main window, and resets the devices when the window
 * closes. Main stores the arguments, lets the user config be backed up or fixed, and checks the
 * referenced BelnoRo assemblies. InitializeBase then sets up the single-instance lock, logging,
 * culture, exception handlers, restart registration, folders and backups, before the UI settings
 * are applied and the main form runs. A second launch hands its file arguments to the running
 * instance over IPC and quits. _loggedException is shared by Main and the global handlers so that
 * an exception is logged once, and the static helpers let other code reach MainForm.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;
using BelnoRo.Logic;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Services;
using BelnoRo.Logic.Windows;
using BelnoRo.Text;
using BelnoRo.UI;
using BelnoRo.Utils;

namespace BelnoRo
{
    public static class Program
    {
        internal static MainForm MainForm { get; private set; }

        /// <summary>
        /// Reads CommandLineArguments without a null check, so it is usable only after Main has
        /// stored them, while IsDemoOnlyMode yields false before then.
        /// </summary>
        internal static bool OpenLogWindowArgument => CommandLineArguments.Contains(OpenLogWindowOnStart);
        public static bool AdministratorMode { get; private set; }
        public static string[] CommandLineArguments { get; private set; }
        public static bool IsDemoOnlyMode => CommandLineArguments?.Contains(DemoOnlyMode) ?? false;

        private const string DemoOnlyMode = "/DEMO";
        private const string LanguageChangedRestartedArgument = "/LC";
        private const string OpenLogWindowOnStart = "/L";
        private const string ApplicationRestarted = "/R";
        private const string ForceExternalMode = "/ForceExternal";
        /// <summary>
        /// Holds the exception already logged, so the outer catch in Main and both global handlers
        /// skip it as it propagates.
        /// </summary>
        private static Exception _loggedException;
        static Program()
        {
            AdministratorMode = false;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Contains(ForceExternalMode))
            {
                NetworkDetector.EnableForceExternal();
            }
            CommandLineArguments = args;

            // A false result here or from HasValidLogic ends Main before logging, the exception
            // reporter or the single-instance lock are set up.
            if (!ConfigurationFixer.BackupOrFixUserConfig(args))
                return;

            if (!HasValidLogic())
                return;

            try
            {
                // InitializeBase returns false when another instance is running, after forwarding
                // this launch's file arguments to it.
                if (!InitializeBase())
                    return;

                try
                {
                    SetVisualUISettings();
                    ApplyStoredSettings();
                    LogApplicationStarted();
                    // CreateMainForm blocks in Application.Run until the main window closes, so
                    // the lines after this try run at shutdown.
                    CreateMainForm();
                }
                catch (Exception ex)
                {
                    // Logged and remembered so that the outer catch does not log it again. Devices
                    // are reset here only when ApplicationRestart.WillRestart() returns false, and
                    // the exception is then rethrown.
                    Logger.Log(Source.GUI, ex, "Application closed because of exception");
                    _loggedException = ex;
                    if (!ApplicationRestart.WillRestart())
                        MeasurementSlotManager.ResetDevices();
                    throw;
                }

                MeasurementSlotManager.ResetDevices();
                ApplicationRestart.TryUnRegisterApplicationRestart();
                Logger.Info(Source.GUI, "Application closed normally");
            }
            catch (Exception ex)
            {
                // An exception thrown outside the inner try, such as from InitializeBase, arrives
                // here unlogged. One rethrown by the inner catch is the same object and is
                // skipped.
                if (_loggedException != ex)
                {
                    Logger.Log(Source.GUI, ex, "Main Failed");
                    _loggedException = ex;
                }
                // WaitForDialogClose is reached on both the failing path and the normal path
                // before Main ends.
                JALMETECExceptionReporter.WaitForDialogClose(true);
                throw;
            }
            JALMETECExceptionReporter.WaitForDialogClose(true);
        }

        /// <summary>
        /// Every referenced assembly whose name starts with "BelnoRo." is validated against the
        /// calling assembly. The loop keeps checking after one fails, and any invalid one makes the
        /// result false. A reference that cannot be found or loaded shows an error box, calls
        /// Application.Exit and returns false at once.
        /// </summary>
        private static bool HasValidLogic()
        {
            var valid = true;
            // Called from Main, so this is the executable's own assembly. Only its referenced
            // "BelnoRo." assemblies are checked.
            var callingAssembly = Assembly.GetCallingAssembly();
            try
            {
                foreach (var referenceAssembly in callingAssembly.GetReferencedAssemblies())
                {
                    if (!referenceAssembly.Name.StartsWith("BelnoRo.")) continue;
                    if (!PluginValidator.ValidPlugin(callingAssembly, Assembly.Load(referenceAssembly)).Valid)
                        valid = false;
                }
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show(Core.Utils.Format("Couldn't find the reference: {0}", ex.FileName), "Reference Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return false;
            }
            catch (FileLoadException ex)
            {
                MessageBox.Show(Core.Utils.Format("Couldn't find the reference: {0}\r\n{1}", ex.FileName, ex.Message), "Reference Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return false;
            }

            return valid;
        }

        private static bool InitializeBase()
        {
            if (!CheckSingleInstance()) return false;
            // Logging starts first so that the later steps can log. The culture is applied before
            // CreateDirectories, which may show texts from Strings.
            SetLogFile(Settings.LogPath);
            JALMETECExceptionReporter.HookExceptionReporter(true);
            StoreExceptions.Initialize();
            ApplyLanguageGlobally();
            SetGlobalExceptionCatchers();
            TryRegisterApplicationRestart();
            CreateDirectories();
            RenameResultFiles();
            PersistentVariableHandler.Load();
            BackupManager.Start();
            return true;
        }

        private static bool CheckSingleInstance()
        {
            // After a language-change restart (/LC) or "/CCR", the previous process may still be
            // running. Instead of giving up, this waits until only one process with this
            // executable path remains, then retries the single-instance lock every 100 ms.
            if (CommandLineArguments.Contains(LanguageChangedRestartedArgument) || CommandLineArguments.Contains("/CCR"))
            {
                try
                {
                    while (Core.Windows.WMI.SystemInformationProvider.Processes.Count(p => p.ExecutablePath == Assembly.GetExecutingAssembly().Location) != 1)
                        Thread.Sleep(100);
                }
                catch (Exception)
                {
                    // Without WMI (Mono) the process list can't be read; the single-instance wait
                    // below is then the only one.
                }

                while (!SingleInstance.Start(false))
                    Thread.Sleep(100);

                return true;
            }

            // On a normal launch, a lock that is already taken means another instance exists, so
            // the file arguments go to it and this launch stops.
            if (SingleInstance.Start(true)) return true;
            SendFilesToOpen();
            return false;
        }

        private static void SendFilesToOpen()
        {
            IPCCommunication.OpenFilesInOtherInstance(CommandLineArguments);
        }

        private static void SetLogFile(string path) => Logger.LogToFile(path, true);

        private static void TryRegisterApplicationRestart()
        {
            ApplicationRestart.TryRegisterApplicationRestart(ApplicationRestarted, UnhandledExceptionMode.ThrowException);
        }

        private static void SetGlobalExceptionCatchers()
        {
            Application.ThreadException += ApplicationThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs args)
        {
            // Skips an exception that Main has already logged.
            if (_loggedException == args.Exception) return;
            Logger.Log(Source.GUI, args.Exception, "ApplicationThreadException");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Skips an exception that Main has already logged.
            if (_loggedException == e.ExceptionObject) return;
            Logger.Log(Source.GUI, (Exception)e.ExceptionObject, "CurrentDomain_UnhandledException");
        }

        private static void ApplyLanguageGlobally()
        {
            CreateCultureInfo();
            SetThreadLanguage();
            // ThreadTranslator is given SetThreadLanguage, which applies the stored _cultureInfo
            // to whichever thread calls it. CreateCultureInfo must therefore run first.
            ThreadTranslator.SetThreadLanguageSetter(SetThreadLanguage);
        }

        private static CultureInfo _cultureInfo;

        private static void CreateCultureInfo()
        {
            // Built once from the configured language. SetThreadLanguage reuses this instance, so
            // later changes to the language setting are not picked up by it.
            _cultureInfo = new CultureInfo(Settings.Current.Language.GetIetfTag());
        }

        private static void SetThreadLanguage()
        {
            Application.CurrentCulture = _cultureInfo;
            Thread.CurrentThread.CurrentCulture = _cultureInfo;
            Thread.CurrentThread.CurrentUICulture = _cultureInfo;
        }

        private static void RenameResultFiles()
        {
            // Only files lying directly inside each immediate subfolder are renamed. Files in the
            // results folder itself and deeper folders are not touched.
            if (!Directory.Exists(Settings.Current.AnalysisResultsFolder)) return;
            foreach (var resultRoot in Directory.EnumerateDirectories(Settings.Current.AnalysisResultsFolder))
                RenameFilesInDirectory(Path.Combine(Settings.Current.AnalysisResultsFolder, resultRoot));
        }

        private static void RenameFilesInDirectory(string directory)
        {
            foreach (var file in Directory.GetFiles(directory, "*.results"))
                RenameResultFile(file);
        }

        private static void RenameResultFile(string fileName)
        {
            // Replaces the last extension with the configured one. For example, "a\b.results"
            // becomes "a\b." plus AnalysisResultExtension. A file whose target file already
            // exists is left as it is.
            var target = Core.Utils.Format("{0}.{1}", fileName.Substring(0, fileName.LastIndexOf('.')), Settings.Current.AnalysisResultExtension);
            if (File.Exists(target)) return;
            File.Move(fileName, target);
        }

        /// <summary>
        /// Pairs a folder path with whether it should be created with access for all users.
        /// </summary>
        internal class PubDirs
        {
            public PubDirs(string path, bool accessForAll)
            {
                Path = path;
                AccessForAll = accessForAll;
            }

            public string Path { get; }
            public bool AccessForAll { get; }
        }

        private static void CreateDirectories()
        {
            CreateDirectories(new List<PubDirs>
            {
                new PubDirs(Settings.Current.BatteryParametersFolder, true),
                new PubDirs(Settings.Current.AnalysisResultsFolder, true),
                new PubDirs(Settings.SlotDataFolder, true)
            });
        }

        /// <summary>
        /// Each folder is tried on its own. A failure shows a message naming the path and the
        /// error, and requests Application.Exit.
        /// </summary>
        private static void CreateDirectories(List<PubDirs> directories)
        {
            foreach (var dir in directories)
            {
                try
                {
                    Core.Utils.CreatePublicDirectory(dir.Path, dir.AccessForAll);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Core.Utils.Format(Strings.PathException, dir.Path, ex.Message), Strings.InvalidConfiguration, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                }
            }
        }

        private static void LogApplicationStarted()
        {
            var version = new Version(Application.ProductVersion).ToString(3);
            Logger.Info(Source.GUI, "Application started: v{0}", version);
        }

        private static void SetVisualUISettings()
        {
            // Windows Forms needs these calls before the first window is created, which happens
            // later in CreateMainForm.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }

        private static void ApplyStoredSettings()
        {
            AdministratorMode = Settings.Current.AdministratorMode;
        }

        private static void CreateMainForm()
        {
            MainForm = new MainForm();
            // The pipe is created before Application.Run, so paths sent by later launches reach
            // MainForm.OpenFiles while the window runs.
            IPCCommunication.CreateReceivingIPCPipe(MainForm.OpenFiles);
            Application.Run(MainForm);
            Logger.Info(Source.GUI, $"Application.Run() returned MainForm statistics: (visible: {MainForm.Visible})");
        }

        public static void ChangeUserRightsMode(bool admin)
        {
            // UpdateUserPermissions is raised with the current settings only when the mode
            // actually changes.
            var changed = AdministratorMode != admin;
            AdministratorMode = admin;
            if (changed)
                GlobalEventManager.Invoke(ActionEvents.UpdateUserPermissions, Settings.Current);
        }

        public static void ShowMessageWindow(string message, string header, MessageBoxButtons buttons, MessageBoxIcon icon,
            Action<DialogResult> callback)
        {
            // Does nothing while no main form exists.
            MainForm?.ShowMessageWindow(message, header, buttons, icon, callback);
        }

        public static void ShowDialog(Form dialog)
        {
            ShowDialog(dialog, null);
        }

        public static void ShowDialog(Form dialog, Action<DialogResult> callback)
        {
            MainForm?.ShowAppDialog(dialog, true, callback);
        }

        public static void OpenResultTab(string fileName)
        {
            if (MainForm == null)
                return;
            // A null name is logged as an error and ignored, and nothing happens at all before the
            // main form exists.
            if (fileName == null)
            {
                Logger.Log(Source.GUI, new Exception("Tried to open a file which was file name path as null"));
                return;
            }

            MainForm.OpenFiles(new[] {fileName});
        }

        public static void Restart()
        {
            MessageBox.Show(Strings.LanguageChangedText, Strings.LanguageChangedTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The new process gets /LC, so its CheckSingleInstance waits for this one to exit
            // instead of forwarding files and quitting.
            Process.Start(Assembly.GetExecutingAssembly().Location, LanguageChangedRestartedArgument);
            Application.Exit();
        }

        public static void Close()
        {
            // Closing the main form ends Application.Run in Main, which then runs the shutdown
            // steps. Without a form, or when Close throws InvalidOperationException,
            // Application.Exit is used instead.
            try
            {
                if (MainForm != null)
                    MainForm.Close();
                else
                    Application.Exit();
            }
            catch (InvalidOperationException)
            {
                Application.Exit();
            }
        }
    }
}
