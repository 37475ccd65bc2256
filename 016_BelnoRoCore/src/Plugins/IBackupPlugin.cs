using BelnoRo.Core.Logging;
using BelnoRo.Core.UISupport;
using System;
using System.Threading;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// Base of the backup plugins: Start runs DoBackup on a background thread at once and then
    /// again after the number of seconds each pass returns, until Stop.
    /// </summary>
    public abstract class IBackupPlugin : IPlugin
    {
        private readonly object _lock = new object();
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;

        public abstract string Name { get; }
        public abstract string SettingsGUID { get; }
        public abstract string Description { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public abstract bool DebugLogging { get; set; }
        public abstract ISettingsUI SettingsUI { get; }

        /// <summary>
        /// The folder whose files are backed up.
        /// </summary>
        public string BackupPath { get; set; }

        public abstract string GetSettingsXML();

        public bool ParseSettingsXML(string settings)
        {
            return ParseXML(settings);
        }

        protected abstract bool ParseXML(string settings);

        protected abstract void Starting();

        protected abstract void Stopping();

        /// <summary>
        /// One backup pass; returns the seconds until the next pass.
        /// </summary>
        protected abstract int DoBackup();

        public void Start()
        {
            lock (_lock)
            {
                if (_thread != null) return;
                _stop.Reset();
                Starting();
                _thread = Utils.StartGlobalThread(Run, Name);
            }
        }

        public void Stop()
        {
            Thread thread;
            lock (_lock)
            {
                thread = _thread;
                _thread = null;
            }
            if (thread == null) return;
            _stop.Set();
            thread.Join();
            Stopping();
        }

        private void Run()
        {
            do
            {
                int seconds;
                try
                {
                    seconds = DoBackup();
                }
                catch (Exception e)
                {
                    Logger.Log(Source.Global, e, Utils.Format("Backup by {0} failed", Name));
                    seconds = 60;
                }
                if (_stop.WaitOne(TimeSpan.FromSeconds(Math.Max(seconds, 1)))) return;
            } while (true);
        }
    }
}
