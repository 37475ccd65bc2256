/*
 * Launches an external updater.exe from the application's startup folder. It runs the updater
 * silently on an hourly timer, or on demand to check now or to configure it. Initialize creates
 * the timer and resolves the updater path first, because the URL setup that follows restarts that
 * timer. It also hooks application exit so the timer is disposed. When the override is enabled and
 * a URL is set, each launch adds a -url argument. Every launch goes through TryExecuteUpdater,
 * which returns false when the file is missing or starting it throws.
 */
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace BelnoRo.Core.Windows
{
    public static class ApplicationUpdateChecker
    {
        public static void Initialize(string overwriteURL, bool enableURLOverwrite)
        {
            if (!_initialized)
            {
                // This Timer constructor sets no due time, so the timer stays idle until
                // SetOverwriteURL starts it below.
                _udpateCheckTimer = new Timer(CheckForApplicationUpdates);
                CreateUpdateApplicationPath();
                SetApplicationExitEventHandler();
                // _initialized is still false at this point, so SetOverwriteURL resets the timer
                // and the first silent check runs at once.
                SetOverwriteURL(overwriteURL, enableURLOverwrite);

                _initialized = true;
            }
            else
            {
                SetOverwriteURL(overwriteURL, enableURLOverwrite);
            }
        }

        public static void SetOverwriteURL(string url, bool enableOverwrite)
        {
            // The timer restarts only on first setup or when the enable flag flips. A change to
            // the URL alone is picked up by the next hourly tick without rescheduling.
            bool reinitialize = (enableOverwrite != _enableOverwrite) || !_initialized;

            _overwriteURL = url;
            _enableOverwrite = enableOverwrite;

            if (reinitialize)
            {
                ResetSilentCheckTimer();
            }
        }

        private static void CreateUpdateApplicationPath()
        {
            _updateApplicationPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "updater.exe");
        }

        private static void SetApplicationExitEventHandler()
        {
            System.Windows.Forms.Application.ApplicationExit += DisposeCheckForUpdatesTimer;
        }

        private static void ResetSilentCheckTimer()
        {
            // Due time 0 fires a silent check immediately, then repeats every 3600 * 1000 ms,
            // which is one hour.
            _udpateCheckTimer.Change(0, CHECK_FOR_APPLICATION_UPDATES_INTERVAL);
        }

        private static void DisposeCheckForUpdatesTimer(object sender, System.EventArgs args)
        {
            if (_udpateCheckTimer == null) {
                return;
            }
            // Further callbacks are stopped before disposing. Nulling the field turns a second
            // exit event into a no-op.
            _udpateCheckTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _udpateCheckTimer.Dispose();
            _udpateCheckTimer = null;
        }

        public static bool CheckNow()
        {
            if (!_enableOverwrite || _overwriteURL == null)
            {
                return TryExecuteUpdater("/checknow");
            }

            return TryExecuteUpdater(Utils.Format("/checknow -url {0}", _overwriteURL));
        }

        public static bool Configure()
        {
            return TryExecuteUpdater("/configure");
        }

        private static void CheckForApplicationUpdates(object state)
        {
            if (_enableOverwrite && _overwriteURL != null)
            {
                TryExecuteUpdater(Utils.Format("/silent -url {0}", _overwriteURL));
            }
            else
            {
                TryExecuteUpdater("/silent");
            }
        }

        /// <summary>
        /// Returns true as soon as the process starts and does not wait for the updater to finish.
        /// Close only releases the Process object. Any exception, such as a failed start, results
        /// in false.
        /// </summary>
        private static bool TryExecuteUpdater(string arguments)
        {
            try
            {
                if (File.Exists(_updateApplicationPath))
                {
                    var updaterProcess = Process.Start(_updateApplicationPath, arguments);
                    updaterProcess.Close();
                    return true;
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        private const int CHECK_FOR_APPLICATION_UPDATES_INTERVAL = 3600 * 1000;

        private static volatile bool _initialized;
        private static string _overwriteURL;
        private static bool _enableOverwrite;
        private static System.Threading.Timer _udpateCheckTimer;
        private static string _updateApplicationPath;
    }
}
