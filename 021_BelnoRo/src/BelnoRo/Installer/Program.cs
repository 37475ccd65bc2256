/*
 * Copies each file named on the command line into a FirmwareFiles folder under the application
 * path and marks the copy read-only. Main hides the console window and runs InstallBinFile on each
 * argument, which adds one line per file to a shared StringBuilder that is then shown as a
 * summary.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BelnoRo.Core;

namespace BelnoRo.Installer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            NativeMethods.ShowWindow(NativeMethods.GetConsoleWindow(), (int)ShowWindowEnum.Hide);

            var resultMessage = new StringBuilder();
            try
            {
                // An exception on any file stops the files after it, and the summary collected so
                // far is not shown.
                args.ToList().ForEach(s => InstallBinFile(s, resultMessage));
                if (resultMessage.Length > 0)
                {
                    MessageBox.Show(resultMessage.ToString(), "Installation Result", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.GetType().Name + ": " + e.Message, "Installation Failed", MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
        }

        private static void InstallBinFile(string file, StringBuilder builder)
        {
            if (file == null)
            {
                return;
            }

            var targetFile = Path.Combine(Utils.ApplicationPath, "FirmwareFiles", Path.GetFileName(file));
            var message = "Ignored";
            // A source already sitting at the target path is not copied, since deleting the
            // existing target would delete the source too.
            if (targetFile != Path.GetFullPath(file))
            {
                message = "Installed";
                if (File.Exists(targetFile))
                {
                    // File.Delete fails on a read-only file, so the attribute set by an earlier
                    // install is cleared first.
                    DeleteExistingFile(targetFile);
                }

                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                File.Copy(file, targetFile);
                Utils.SetReadOnlyAttribute(targetFile, true);
            }

            // Example: "C:\x\a.bin" adds " - Installed: a.bin".
            builder.AppendFormat(" - {0}: {1}\r\n", message, Path.GetFileName(file));
        }

        private static void DeleteExistingFile(string path)
        {
            if (Utils.IsReadOnlyFile(path))
            {
                Utils.SetReadOnlyAttribute(path, false);
            }

            File.Delete(path);
        }
    }
}
