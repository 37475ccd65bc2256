/*
 * Runs user-configured external programs once an analysis result arrives. ProcessResultData stores
 * the logger, parameters, results, the validated overall result and the path info in properties,
 * then calls RunAll. RunAll launches each configured application that is set and whose executable
 * exists. Each application's arguments pass through every TagConverter converter, which reads
 * those stored properties to fill placeholders, and each argument is then quoted. The process
 * starts on a background thread that waits for it to exit. A static thread list shared by all
 * instances tracks these runners and is pruned of finished ones after each run.
 */
using BelnoRo.Core;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.Outputs.CustomAppStarter.GUI;
using BelnoRo.Outputs.CustomAppStarter.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace BelnoRo.Outputs.CustomAppStarter
{
    public class CustomAppStarter : IOutputPlugin
    {
        /// <summary>
        /// Replaced only by a successful ParseSettingsXML; a failed parse keeps the previous
        /// settings.
        /// </summary>
        private CustomAppSettings _settings = new CustomAppSettings();
        /// <summary>
        /// Static, so all plug-in instances share one list; every access locks on the list itself.
        /// </summary>
        private static readonly Lazy<List<Thread>> Threads = new Lazy<List<Thread>>(() => new List<Thread>());

        public string Name => "Custom Application Starter";
        public string SettingsGUID => Utils.GetAssemblyGuid();
        public string Description => "Start a custom user application when an analysis has finished";
        public string Author => "Northwind Devices";
        public string Version => Utils.GetAssemblyVersion();

        public bool DebugLogging { get; set; }

        // these might be accessed
        internal ILogger Logger { get; set; }
        internal IAnalysisParameters Parameters { get; set; }
        internal IResultData Results { get; set; }
        internal IOverallAnalysisResult OverallResults { get; set; }
        internal IResultPathInfo PathInfo { get; set; }
        internal ISettingsHandler SettingsHandler { get; set; }

        public bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultData, IResultPathInfo pathInfo, ISettingsHandler settings)
        {
            Logger = logger;
            Parameters = parameters;
            Results = resultData;
            // Must be set before RunAll, because the {success} tag reads OverallResults.
            OverallResults = resultData.ValidateWithParameters(parameters); ;
            PathInfo = pathInfo;
            SettingsHandler = settings;

            return RunAll();
        }

        internal bool RunAll()
        {
            // Uses & rather than && so every application is still launched after an earlier one
            // fails; the result is true only if all launches started, and true when no application
            // qualifies.
            var output = _settings.Applications.Where(appSettings =>
                Utils.IsSet(appSettings) && File.Exists(appSettings.ApplicationPath)
            ).Aggregate(true, (current, appSettings) => current & RunApplication(appSettings));

            lock (Threads.Value)
            {
                var toDelete = new List<Thread>();
                foreach (var thread in Threads.Value)
                {
                    // Join(0) returns at once and is true only for a finished thread, so running
                    // threads stay tracked.
                    if (thread.Join(0))
                    {
                        toDelete.Add(thread);
                    }
                }
                // Removal happens after the loop because changing a List during its own foreach
                // throws.
                toDelete.ForEach(t => Threads.Value.Remove(t));
            }

            // Reports whether the runner threads started, not whether the applications succeeded,
            // since they run asynchronously.
            return output;
        }

        private bool RunApplication(AppSettings appSettings)
        {

            try
            {

                // parse arguments
                var args = new List<string>();
                foreach (var argRaw in appSettings.ApplicationArguments)
                {
                    var argConv = argRaw;
                    foreach (var converter in TagConverter.Converters)
                    {
                        // Converters apply in list order, each one working on the previous one's
                        // output.
                        argConv = converter(this, argConv);
                    }
                    // Quoting keeps spaces from splitting an argument, e.g. C:\My Reports\a.pdf
                    // stays one argument.
                    args.Add(QuoteArgument(argConv));
                }

                // The thread waits for the process to exit, so it stays alive as long as the
                // application runs.
                var thread = Utils.StartGlobalThread(() =>
                {
                    Logger?.LogInfo(Source.OutputPlugin, $"Starting application: {appSettings.ApplicationPath}\r\nwith args: {string.Join(" ", args)}");
                    var process = Process.Start(new ProcessStartInfo(appSettings.ApplicationPath, string.Join(" ", args)));
                    process?.WaitForExit();
                }, "CustomAppRunner: (" + Parameters?.TesterIdentification + "): " + appSettings.ApplicationPath);
                lock (Threads.Value)
                {
                    Threads.Value.Add(thread);
                }
            }
            catch (Exception ex)
            {
                // Catches failures while converting arguments, such as a converter reading a null
                // PathInfo or Parameters, or while starting the thread; exceptions raised inside
                // the thread itself do not reach here.
                Logger?.LogInfo(Source.OutputPlugin, $"[plug-in] application starter ({ex.GetType().Name}): {ex.Message}");
                return false;
            }

            return true;
        }

        private static string QuoteArgument(string arg)
        {
            // Doubles backslashes that precede a quote and escapes the quote: a"b becomes a\"b,
            // and a\"b becomes a\\\"b.
            var escaped = Regex.Replace(arg ?? string.Empty, @"(\\*)""", m => m.Groups[1].Value + m.Groups[1].Value + "\\\"");
            // Doubles trailing backslashes so they do not escape the closing quote added next:
            // C:\dir\ becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", m => m.Groups[1].Value + m.Groups[1].Value);
            return "\"" + escaped + "\"";
        }

        public string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public bool ParseSettingsXML(string settings)
        {
            var result = CustomAppSettings.ParseXML(settings);
            if (result == null) return false;
            _settings = result;
            return true;
        }

        /// <summary>
        /// The UI gets a clone, so edits made there do not change _settings directly.
        /// </summary>
        public ISettingsUI SettingsUI => new SettingsUI(Name, Utils.Clone(_settings));
        public bool IsPDFWriter => false;
        public uint Priority => uint.MaxValue;


        /// <summary>
        /// This overload ignores its inputs and reports success without launching anything.
        /// </summary>
        public bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultData, string outputPath, ISettingsHandler settingsHandler)
        {
            return true;
        }
    }
}
