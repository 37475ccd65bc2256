/*
 * Uploads result files to a cloud storage profile the user picks, with a wait dialog shown while
 * the upload runs on its own thread. The static Upload entry points first check company
 * information, then create a handler whose Start shows the profile picker and a PleaseWait dialog.
 * The dialog's Shown event starts the worker thread. Its Closing event aborts that thread when the
 * user cancels. The dialog's Arguments carry a FileUploadSettings, which expands each result path
 * into every file in its output directory that shares its file prefix.
 */
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Services.CloudStorage;
using BelnoRo.Text;
using BelnoRo.UI.Helpers;
using BelnoRo.UI.Preferences;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BelnoRo.UI.Storage
{
    internal class CloudStorageHandler
    {
        private Thread _fileUploadThread;
        private readonly Form _form;

        private readonly string _brand;
        private readonly string[] _fileList;

        #region public interface

        internal static void Upload(Form form, string brand, string filePath)
        {
            Upload(form, brand, new[] { filePath });
        }

       

        /// <summary>
        /// Nothing is uploaded when company information stays incomplete; otherwise a fresh handler
        /// owns this one upload's state.
        /// </summary>
        internal static void Upload(Form form, string brand, string[] fileList)
        {
            if (!TestCompanyInformation(form))
                return;

            var uploadHandler = new CloudStorageHandler(form, brand, fileList);
            uploadHandler.Start();
        }

        #endregion

        #region methodes

        /// <summary>
        /// With the counter at 2, the first pass decrements to 1 and, if information is missing,
        /// warns and opens the CompanyLogo dialog. The second pass decrements to 0, rechecks, and
        /// returns false after a second warning, so the user gets one chance to complete it.
        /// </summary>
        private static bool TestCompanyInformation(IWin32Window form)
        {
            var numberOfRetrys = 2;
            while ((--numberOfRetrys) >= 0)
            {
                var companyInfo = new CompanyInfo(true);
                if (companyInfo.FullInfoProvided)
                    return true;

                // The warning is parented to the last open form rather than the passed window.
                MessageBox.Show(Application.OpenForms.Cast<Form>().LastOrDefault(), Strings.NeedFullCompanyInfoDescription, Strings.NeedFullCompanyInfoTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (numberOfRetrys == 0)
                    return false;

                var logoDialog = new CompanyLogo();
                logoDialog.ShowDialog(form);
            }

            return false;
        }

        private CloudStorageHandler(Form form, string brand, string[] fileList)
        {
            _form = form;
            _brand = brand;
            _fileList = fileList;
        }

        private void Start()
        {
            SelectCloudStorage dlg;
            // A brand that is not among the stored profile names is passed as null, the same as
            // having no brand.
            if (_brand != null)
            {
                string validBrand = null;
                if (StorageDB.GetStorageProfilesNames().Contains(_brand))
                    validBrand = _brand;
                dlg = new SelectCloudStorage(validBrand);
            }
            else
            {
                dlg = new SelectCloudStorage();
            }

            if (dlg.ShowDialog(_form)
                != DialogResult.OK)
                return;

            var pw = new PleaseWait("Uploading Files", true);
            pw.Shown += pwUploadFile_Shown;
            pw.Closing += pwUploadFile_Closing;
            var settings = new FileUploadSettings(_fileList.Select(ResultPathInfo.Parse).ToArray(), dlg.UploadProfile);
            pw.Arguments = settings;
            // ShowDialog blocks, so it is queued on the GUI thread instead of being called here.
            _form.RunOnGuiAsync(() => pw.ShowDialog(_form));
        }

        private void pwUploadFile_Shown(object sender, EventArgs args)
        {
            // Settings that are not FileUploadSettings close the wait dialog at once so it cannot
            // hang open.
            if (!(sender is PleaseWait pw))
                return;

            try
            {
                if (!(pw.Arguments is FileUploadSettings settings))
                {
                    pw.Done();
                    return;
                }

                _fileUploadThread = Core.Utils.StartGlobalThread(() => ThreadedFileUpload(pw, settings), "Cloud storage upload thread");
            }
            #region catch
            catch (Exception ex)
            {
                Logger.Log(Source.GUI | Source.Global, ex);
                pw.Done();
            }
            #endregion
        }

        /// <summary>
        /// Runs off the GUI thread, so every message box goes through BeginInvoke on the owning
        /// form.
        /// </summary>
        private void ThreadedFileUpload(IProgressMonitor pw, FileUploadSettings settings)
        {
            try
            {
                var interfaceCloud = new CloudStorageInterface
                {
                    GetSupportinfoString = GetSupportinfoString
                };
                var result = interfaceCloud.Upload(pw, settings.UploadProfileName, settings.Files);
                pw?.Done();
                if (result)
                {
                    _form.BeginInvoke((MethodInvoker)(() =>
                    {
                        // For files a.csv and b.png this builds " - a.csv\r\n - b.png".
                        var fileNames = " - " + String.Join("\r\n - ", settings.Files.Select(Path.GetFileName));
                        MessageBox.Show(_form, Core.Utils.Format(Strings.UploadComplete, fileNames), Strings.UploadTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    }));
                }
            }
            #region catch
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                _form.BeginInvoke((MethodInvoker)(() =>
                {
                    MessageBox.Show(_form, ex.Message, @"Error During Upload", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }));
                pw?.Done();
            }
            #endregion
        }

        /// <summary>
        /// Only a close the user cancelled stops the worker; a close triggered by Done leaves it to
        /// finish.
        /// </summary>
        private void pwUploadFile_Closing(object sender, CancelEventArgs args)
        {
            if (!(sender is IProgressMonitor pw) || !pw.UserCanceld)
                return;

            if (_fileUploadThread?.IsAlive == true)
                _fileUploadThread.Abort();
        }

        private static string GetSupportinfoString()
        {
            return Helpers.SystemInformation.GetSystemInformation().SystemInfo;
        }
        #endregion
    }

    internal class FileUploadSettings
    {
        internal string UploadProfileName { get; }
        internal string[] Files { get; }

        public FileUploadSettings(IResultPathInfo[] resultPaths, string profile)
        {
            UploadProfileName = profile;
            // Paths are grouped by prefix and only the first of each group is kept, so two paths
            // with prefix run1 list run1.csv and run1.png once, taken from the first path's
            // directory.
            Files = resultPaths.GroupBy(r => r.FilePrefix).Select(g => g.First())
                .SelectMany(r => Directory.EnumerateFiles(r.OutputDirectory).Where(f => Path.GetFileName(f)?.StartsWith(r.FilePrefix) == true))
                .ToArray();
        }
    }
}
