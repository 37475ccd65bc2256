/*
 * Starts an executable from the application's own directory with elevated rights through the
 * shell's "runas" verb, and blocks the caller until it ends. Execute is the only entry point. The
 * private constructor quotes the arguments, resolves and checks the path, then creates and starts
 * the process, so construction and launch happen in one step. A failed launch is shown to the user
 * as an error message instead of being thrown, and Execute then returns without waiting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using BelnoRo.Core.Measurements;
using BelnoRo.Text;

namespace BelnoRo.Core
{
    public class AdminApplicationExecuter
    {
        private string _exePath;
        private readonly StringBuilder _stdout = new StringBuilder();
        private readonly StringBuilder _stderr = new StringBuilder();
        private readonly StringBuilder _stdmixed = new StringBuilder();
        private Process _process;
        private bool _started;

        private AdminApplicationExecuter(string application, IEnumerable<string> args)
        {
            var arguments = new StringBuilder();
            // Each argument is wrapped in double quotes and followed by a space, so { "a b", "c" }
            // becomes "\"a b\" \"c\" " with a trailing space.
            args.ToList().ForEach(s => arguments.AppendFormat("\"{0}\" ", s));
            SetFilePaths(application);
            CreateProcess(arguments.ToString());
        }
        
        private void SetFilePaths(string application)
        {
            _exePath = Path.Combine(Utils.ApplicationPath, application);
            // A missing file throws from the constructor, so Execute passes FileNotFoundException
            // on before any process exists.
            if (!File.Exists(_exePath)) { throw new FileNotFoundException("Unable to find the requested executable", _exePath); }
        }

        private void CreateProcess(string args)
        {
            ClearInputBuffers();
            CreateAndStartProcess(args);
        }
        
        private void ClearInputBuffers()
        {
            _stdout.Clear();
            _stderr.Clear();
            _stdmixed.Clear();
        }

        private void CreateAndStartProcess(string arguments)
        {
            _process = new Process();
            SetStartInfo(arguments);
            StartProcess();
        }

        private void SetStartInfo(string arguments)
        {
            _process.StartInfo.FileName = _exePath;
            _process.StartInfo.Arguments = arguments;
            // The Verb is honoured only when the shell starts the process, which is why shell
            // execution is on.
            _process.StartInfo.UseShellExecute = true;
            _process.StartInfo.CreateNoWindow = true;
            _process.StartInfo.Verb = "runas";
        }

        private void StartProcess()
        {
            try {
                // Start throws Win32Exception when the elevation prompt is declined or the file
                // cannot be run. That message adds the exception type and text, and control then
                // continues to the generic message below as well, which is also reached when Start
                // returns false.
                if (_process.Start())
                {
                    _started = true;
                    return;
                }
            } catch (Win32Exception exception) { TrySendErrorMessage(Strings.FailedToStartUpdateApplication + "\r\n\r\n" + exception.GetType().Name + "\r\n" + exception.Message, Strings.UpdateFailed); }

            TrySendErrorMessage(Strings.FailedToStartUpdateApplication, Strings.UpdateFailed);
        }

        private static void TrySendErrorMessage(string message, string title)
        {
            UserInteractions.TrySendMessage(MessageType.Error, message, title, true);
        }

        public static void Execute(string application, string[] args)
        {
            var app = new AdminApplicationExecuter(application, args);
            // WaitForExit is only called when the process was started.
            if (app._started) { app._process.WaitForExit(); }
        }
    }
}
