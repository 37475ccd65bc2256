using System;
using System.IO;
using BelnoRo.Core.Logging;
using BelnoRo.Logic.Preferences;

namespace BelnoRo
{
    /// <summary>
    /// Keeps every exception that goes through the logger in a file beside the log file
    /// (exceptions.log), so they are still there for support after the program closed.
    /// </summary>
    internal static class StoreExceptions
    {
        private static readonly object FileLock = new object();

        public static string FilePath => Path.Combine(Path.GetDirectoryName(Settings.LogPath) ?? "", "exceptions.log");

        public static void Initialize()
        {
            Logger.ExceptionHook -= Store;
            Logger.ExceptionHook += Store;
        }

        private static void Store(Exception exception, string stackTrace, string message)
        {
            try
            {
                lock (FileLock)
                    File.AppendAllText(FilePath, string.Format("{0:u} {1}{2}{3}{2}{4}{2}{2}", DateTime.Now, message, Environment.NewLine, exception, stackTrace));
            }
            catch (Exception)
            {
                // Storing is best effort: an exception here must not become another logged one.
            }
        }
    }
}
