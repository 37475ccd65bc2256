/*
 * Formats log entries as "level > source > entry" lines stamped with local time, then sends each
 * one to an optional log file, a bounded in-memory backlog and any subscribed hooks. The file
 * stream, its path and the level threshold are guarded by one lock, and the file is rotated into
 * numbered copies once it grows past a size limit. Exceptions are rendered as nested blocks that
 * walk inner and loader exceptions, followed by the stack at the point of logging. Entries reach a
 * file only after a stream has been opened, as LogToFile does.
 */
using System;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.ComponentModel.Design;
using BelnoRo.Text;
using System.Threading;

namespace BelnoRo.Core.Logging
{
    static public class Logger
    {
        /// <summary>
        /// Raised for every entry whatever MinimumLogLevel is, with the timestamped line.
        /// </summary>
        static public event Action<Level, String> WriteHook;
        /// <summary>
        /// Raised after an exception entry is logged, with the exception, the stack captured in Log
        /// and the message.
        /// </summary>
        static public event Action<Exception, string, string> ExceptionHook;
        
        // Logging Constants
        private const Int32 BackLogLength = 100;
        /// <summary>
        /// 1 &lt;&lt; 20 is 1,048,576 bytes; a write that leaves the file position beyond this
        /// triggers rotation.
        /// </summary>
        private const Int32 MaximumLogSize = 1 << 20;
        /// <summary>
        /// Rotation keeps the live file plus numbered copies .1 through .13; the oldest, .13, is
        /// deleted at the next rotation.
        /// </summary>
        private const Int32 KeepLogFiles = 14;

        // Logging Shared Variables
        private static Level _minimumLogLevel = Level.Info;
        /// <summary>
        /// Null whenever no file is open; every write path checks for null.
        /// </summary>
        private static StreamWriter _logStream;
        /// <summary>
        /// Remembered so rotation can reopen the same path; rotation is skipped while this is null
        /// or empty.
        /// </summary>
        private static String _logFilePath;
        /// <summary>
        /// Guards the stream, path and level; lock is re-entrant for the same thread, so
        /// NextLogFile can lock again while WriteToFile holds it.
        /// </summary>
        static private readonly Object Mutex = new object();
        /// <summary>
        /// Thread-safe queue, read by Backlog without taking Mutex.
        /// </summary>
        static private readonly ConcurrentQueue<String> _backlog = new ConcurrentQueue<String>();

        static public void LogToFile(string filePath, bool append)
        {
            lock (Mutex)
            {
                // Closing first means a second call never leaves the previous stream open.
                TryCloseStream();
                _logFilePath = filePath;
                // With append false an existing file is truncated; if opening fails the stream
                // stays null and entries go only to backlog and hooks.
                TryOpenStream(filePath, append);
            }
        }

        static public void Close()
        {
            lock (Mutex)
            {
                TryCloseStream();
            }
        }

        static public Level MinimumLogLevel
        {
            get { lock (Mutex) { return _minimumLogLevel; } }
            set { lock (Mutex) { _minimumLogLevel = value; } }
        }

        static public string Debug(Source source, string format, params object[] args)     { return _Log(source, Level.Debug, format, args); }
        static public string Info(Source source, string format, params object[] args)      { return _Log(source, Level.Info, format, args); }
        static public string Warning(Source source, string format, params object[] args)   { return _Log(source, Level.Warning, format, args); }
        static public string Error(Source source, string format, params object[] args)     { return _Log(source, Level.Error, format, args); }

        /// <summary>
        /// Passes an empty message, which still adds a blank first line; a null message adds
        /// nothing.
        /// </summary>
        static public string Log(Source source, Exception exception)                       { return Log(source, exception, "", Level.Error); }
        static public string Log(Source source, Exception exception, string message)       { return Log(source, exception, message, Level.Error); }
        static public string Log(Source source, Exception exception, string message, Level level)
        {
            StringBuilder builder = new StringBuilder();
            if (message != null)
            {
                builder.AppendFormat("{0}\r\n", message);
            }
            // Captured before formatting so the trace shows the call into Log, and the same string
            // is handed to the hook.
            string stackTrace = Environment.StackTrace;
            AddExceptionToString(builder, exception);
            AddCurrentStackTrace(builder, stackTrace);
            // No args are passed, so braces inside exception text are not expanded again by _Log.
            string returnString = _Log(source, level, builder.ToString());
            ExceptionHook?.Invoke(exception, stackTrace, message);
            return returnString;
        }

        /// <summary>
        /// Renders just the exception block, without a message or the caller's stack.
        /// </summary>
        static public string FormatException(Exception exception)
        {
            StringBuilder builder = new StringBuilder();
            AddExceptionToString(builder, 0, exception);
            return builder.ToString();
        }

        static private void AddCurrentStackTrace(StringBuilder builder, string stackTrace)
        {
            builder.AppendFormat("\r\n\r\nCalling {0}\r\n\r\n", stackTrace);
        }

        static private void AddExceptionToString(StringBuilder builder, Exception exception)
        {
            AddExceptionToString(builder, 0, exception);
        }

        /// <summary>
        /// exception must not be null, since its type is read unconditionally. Depth is shown as
        /// that many '+' characters, so an exception two levels down is prefixed with "++"; only
        /// the top level adds the dashed separators above and below.
        /// </summary>
        static private void AddExceptionToString(StringBuilder builder, Int32 recursionLevel, Exception exception)
        {
            string bars = "";
            for (Int32 i = 0; i < recursionLevel; i++) bars += "+";

            if (recursionLevel == 0) builder.Append("----------------------------------------------------------------------------------------------------\r\n");
            builder.AppendFormat(" {0} {1}: {2}\r\n", bars, exception.GetType(), exception.Message);
            if (exception.StackTrace != null)
            {
                foreach (string s in exception.StackTrace.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    builder.AppendFormat(" {0}   {1}\r\n", bars, s);
                }
            }
            // Inner exceptions are written before any loader exceptions, each one level deeper.
            if (exception.InnerException != null) AddExceptionToString(builder, recursionLevel + 1, exception.InnerException);
            if (exception is ReflectionTypeLoadException)
            {
                foreach (Exception ex in (exception as ReflectionTypeLoadException).LoaderExceptions)
                {
                    AddExceptionToString(builder, recursionLevel + 1, ex);
                }
            }
            if (recursionLevel == 0) builder.Append("----------------------------------------------------------------------------------------------------\r\n");
        }

        static private string _Log(Source source, Level level, string entry, params object[] args)
        {
            // Level and source are inserted as arguments, so only the entry text acts as a format
            // string in the next step.
            string baseStr = Utils.Format("{0} > {1} > {2}", level, source, entry);
            // Without args the entry is kept verbatim, so a literal brace in it needs no escaping.
            if (args.Length > 0) baseStr = Utils.Format(baseStr, args);
            // Local time with millisecond precision; the threshold below applies to file and
            // backlog only, while WriteHook receives every level.
            string logStr = Utils.Format("{0} | {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"), baseStr);
            // Write to log file.
            if (level >= _minimumLogLevel && _logStream != null) WriteToFile(logStr);
            // add the entry to the backlog
            if (level >= _minimumLogLevel) AddToBacklog(logStr);
            WriteHook?.Invoke(level, logStr);

            return baseStr;
        }
        
        static private void WriteToFile(string logStr)
        {
            lock (Mutex)
            {
                _logStream?.WriteLine(logStr);
                // AutoFlush keeps Position in step with the bytes written, so the size check sees
                // each line; with no path recorded the file keeps growing.
                if (_logStream?.BaseStream.Position > MaximumLogSize && !String.IsNullOrEmpty(_logFilePath))
                {
                    NextLogFile();
                }
            }
        }

        static private void AddToBacklog(string logStr)
        {
            _backlog.Enqueue(logStr);
            // Enqueue happens first, so reaching 100 drops the oldest at once: with 99 held, the
            // next entry pushes the count to 100 and one is removed, leaving 99 as the steady
            // size.
            if (_backlog.Count >= BackLogLength)
            {
                string garbage;
                _backlog.TryDequeue(out garbage);
            }
        }

        static public string[] Backlog
        {
            get
            {
                // Returns a snapshot copy, oldest first; later logging does not change it.
                return _backlog.ToArray();
            }
        }

        static private void NextLogFile()
        {
            lock (Mutex)
            {
                // The stream is closed so the file can be moved, renamed copies make room, then a
                // fresh file is created at the same path.
                TryCloseStream();
                TryRotateLogFiles();
                TryOpenStream(_logFilePath, false);
            }
        }

        static private void TryRotateLogFiles()
        {
            string fileFormat = _logFilePath + ".{0}";
            // Counting down frees each target name before it is filled: .13 is deleted, .12
            // becomes .13, and so on until the live file becomes .1.
            for (Int32 i = KeepLogFiles - 1; i >= 0; i--)
            {
                try
                {
                    string file = i > 0 ? Utils.Format(fileFormat, i) : _logFilePath;
                    if (i == KeepLogFiles - 1 && File.Exists(file))
                    {
                        File.Delete(file);
                    }
                    else if (File.Exists(file))
                    {
                        File.Move(file, Utils.Format(fileFormat, i + 1));
                    }
                }
                catch (Exception e)
                {
                    // Each file is tried separately, so one failure is logged and the rest still
                    // move.
                    Log(Source.Global, e, "failed to rotate log file");
                }
            }
        }

        static private void TryOpenStream(string filePath, bool append)
        {
            try
            {
                // FileShare.Read lets other readers open the file while it is being written.
                _logStream = Utils.OpenPublicFile(filePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
                _logStream.AutoFlush = true;
            }
            catch (IOException ex)
            {
                // The stream is null here, so this message reaches only the backlog and hooks;
                // other exceptions are dropped without logging.
                Log(Source.Global, ex, "failed to open log file");
                _logStream = null;
            }
            catch (Exception)
            {
                _logStream = null;
            }
        }

        static private void TryCloseStream()
        {
            try
            {
                _logStream?.Close();
            }
            catch (Exception exception)
            {
                Log(Source.Global, exception, "failed to close the log file");
            }
            finally
            {
                // Cleared even when Close throws, so the field never holds a closed stream.
                _logStream = null;
            }
        }

        static private void CreateDesktopLog()
        {
            lock (Mutex)
            {
                // Leaves an already open log in place.
                if (_logStream != null) return;

                // Named after the entry assembly's file name and the current time to the minute,
                // inside a DebugLogs folder on the desktop.
                string fileName = Utils.Format("{0} {1}.log",
                    Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location),
                    DateTime.Now.ToString("yy-dd-MM HHmm"));

                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "DebugLogs");
                
                Utils.CreatePublicDirectory(folder, false);
                // _logFilePath is left as it was.
                TryOpenStream(Path.Combine(folder, fileName), false);
            }
        }
    }
}
