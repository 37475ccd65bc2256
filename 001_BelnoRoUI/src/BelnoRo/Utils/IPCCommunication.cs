/*
 * Passes file paths from a second launch to the running instance over a named pipe whose name
 * includes the assembly GUID. The sender keeps only the arguments naming existing result, profile
 * or bin files, joins them with newlines, and sends nothing if none remain. The receiver splits
 * each message on newlines and raises MessageReceived with the array.
 */
using System;
using System.IO;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Windows;

namespace BelnoRo.Utils
{
    internal static class IPCCommunication
    {
        private static event Action<string[]> MessageReceived;

        public static void CreateReceivingIPCPipe(Action<string[]> messageReceived)
        {
            // The server is not kept here. Each call adds another handler to MessageReceived, and
            // Program calls this once.
            var ipcPipeServer = new IPCPipeServer(IPCPipeName, IPCPipeSize);
            ipcPipeServer.MessageHandlers += ReceivedArguments;
            MessageReceived += messageReceived;
        }


        private static void ReceivedArguments(string strargs)
        {
            // Each path ends with '\n', so the split yields a trailing empty item: "a.x\nb.y\n"
            // gives three strings.
            MessageReceived?.Invoke(strargs.Split('\n'));
        }

        public static void OpenFilesInOtherInstance(string[] args) => SendToOtherInstance(BuildMessageString(args));

        private static string BuildMessageString(string[] args)
        {
            var sb = new StringBuilder();
            foreach (var s in args)
                if (IsResultFile(s) || IsProfileFile(s) || IsBinFile(s))
                    sb.AppendFormat("{0}\n", s);
            return sb.ToString();
        }

        /// <summary>
        /// Matches the end of the dotted extension, so ".results" matches a configured "results".
        /// </summary>
        private static bool IsResultFile(string path) => File.Exists(path) && Path.GetExtension(path)?.EndsWith(Settings.Current.AnalysisResultExtension) == true;
        private static bool IsProfileFile(string path) => File.Exists(path) && Path.GetExtension(path)?.EndsWith(Settings.Current.BatteryParameterExtension) == true;
        private static bool IsBinFile(string path) => File.Exists(path) && Path.GetExtension(path)?.EndsWith(Settings.Current.BinFileExtension) == true;


        private static void SendToOtherInstance(string message)
        {
            // An empty message, meaning no argument was a known existing file, is not sent.
            if (message.Length > 0)
                IPCPipeClient.SendMessage(IPCPipeName, IPCPipeSize, message);
        }
        private static string IPCPipeName => Core.Utils.Format("JALMETEC-MainPipe-{0}", Core.Utils.GetAssemblyGuid());
        private static int IPCPipeSize => 4096;
    }
}
