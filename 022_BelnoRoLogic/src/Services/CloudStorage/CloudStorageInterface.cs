using System;
using System.IO;
using BelnoRo.Core;
using BelnoRo.Logic.Windows;
using BelnoRo.StorageApi;

namespace BelnoRo.Logic.Services.CloudStorage
{
    /// <summary>
    /// Uploads result files to a storage profile of StorageDB, into a folder named after the
    /// company (CompanyInfo), through the storage API (WebDavStorage). A profile that needs a log
    /// file also gets a text with the company and support information.
    /// </summary>
    public class CloudStorageInterface
    {
        private const string SupportInformationFile = "SupportInformation.txt";

        private readonly IStorageInterface _storage = new WebDavStorage();

        /// <summary>
        /// Gives the support information text of this installation (set by the UI).
        /// </summary>
        public Func<string> GetSupportinfoString { get; set; }

        /// <summary>
        /// True when every file reached the server; false when the operator cancelled. A failed
        /// upload throws with the name of the file.
        /// </summary>
        public bool Upload(IProgressMonitor monitor, string profileName, string[] files)
        {
            var profile = StorageDB.GetStorageProfile(profileName) ??
                          throw new ArgumentException(Utils.Format("Unknown storage profile '{0}'", profileName), nameof(profileName));
            var folder = PathSanitizer.SanitizeDirectoryName(new CompanyInfo(true).CompanyName, '_');

            monitor?.SetStepCount(files.Length + (profile.NeedsLogFile ? 1 : 0));
            foreach (var file in files)
            {
                if (monitor?.UserCanceld == true)
                    return false;
                monitor?.Step(Path.GetFileName(file));
                if (!_storage.UploadToServer(file, folder, profile))
                    throw new IOException(Utils.Format("Failed to upload '{0}' to '{1}'", Path.GetFileName(file), profile.Name));
            }

            if (!profile.NeedsLogFile)
                return true;

            monitor?.Step(SupportInformationFile);
            var information = CompanyInfo.TextLayout + Environment.NewLine + GetSupportinfoString?.Invoke();
            if (!_storage.UploadToServer(SupportInformationFile, folder, profile, information))
                throw new IOException(Utils.Format("Failed to upload '{0}' to '{1}'", SupportInformationFile, profile.Name));
            return true;
        }
    }
}
