/*
 * Uploads a local file or an in-memory string to a WebDAV server through the ITHit client. Both
 * public overloads wrap their source in a stream and pass it to one private routine. That routine
 * opens a session with the given credentials, walks or creates a backslash-separated folder path
 * and copies the stream in 1 MiB chunks. The latest upload's settings are kept in a field read by
 * the certificate callback the constructor registers. Until an upload has begun, certificates are
 * rejected; after that, they pass only without policy errors. Failures come back as false.
 */
namespace BelnoRo.StorageApi
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using ITHit.WebDAV.Client;
    using ITHit.WebDAV.Client.Exceptions;
    using BelnoRo.Core.Logging;
    using BelnoRo.Core;
    using MultiLang;

    public class WebDavStorage : IStorageInterface
    {
        private IStorageSettings _storageSettings;

        /// <summary>
        /// Passed to every WebDavSession this class creates.
        /// </summary>
        internal string License = "<?xml version=\"1.0\" encoding=\"utf-8\"?><License><Data><Product>" + "IT Hit WebDAV Client .Net v1" + "</Product><LicensedTo><![CDATA[" + "Example Licensee" + "]]></LicensedTo><Quantity>1</Quantity><IssueDate><![CDATA[" + "Wednesday, April 13, 2011" + "]]></IssueDate><ExpirationDate><![CDATA[]]></ExpirationDate><Type>Developer</Type></Data><Signature><![CDATA[LICENSE_SIGNATURE_PLACEHOLDER]]></Signature></License>";

        public WebDavStorage()
        {
            // The handler goes on the process-wide ServicePointManager, so its check also applies
            // to HTTPS connections made by other code in the process.
            ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;
        }

        private bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (_storageSettings == null)
            {
                return false;
            }

            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public bool UploadToServer(string filePath, string path, IStorageSettings settings)
        {
            // A null path throws here, outside the try, and reaches the caller.
            FileInfo file = new FileInfo(filePath);

            try
            {
                // FileShare.None makes the open fail if another handle has the file; that
                // exception, like any from the upload, is swallowed and gives false.
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    string fileName = System.IO.Path.GetFileName(filePath);
                    return UploadStreamToServer(fileName, path, settings, stream);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        public bool UploadToServer(string fileName, string path, IStorageSettings settings, string fileContens)
        {
            // ASCII turns every non-ASCII character into '?', so only ASCII text arrives
            // unchanged.
            byte[] contents = Encoding.ASCII.GetBytes(fileContens);
            try
            {
                using (MemoryStream stream = new MemoryStream(contents))
                {
                    return UploadStreamToServer(fileName, path, settings, stream);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        private bool UploadStreamToServer(string fileName, string path, IStorageSettings settings, Stream stream)
        {
            // Stored before any request so the certificate callback sees non-null settings during
            // this upload.
            _storageSettings = settings;
            WebDavSession session = new WebDavSession(License);
            session.Credentials = new NetworkCredential(settings.User, settings.Password);

            IFolder folder;
            try
            {
                // Only these two errors are logged here; any other exception rises to the public
                // overload, which returns false without logging.
                folder = session.OpenFolder(settings.ServerURL);
            }
            catch (UnauthorizedException e)
            {
                Logger.Log(Source.CloudStorage, e, Utils.Format("Failed to upload file ({0}) : username / password error", fileName));
                return false;
            }
            catch (NotFoundException e)
            {
                Logger.Log(Source.CloudStorage, e, Utils.Format("Failed to upload file ({0}) : server URL error", fileName));
                return false;
            }

            if (path != null)
            {
                // For example "a\b" moves into folder a and then b, creating each one that is
                // missing; a null path uploads into the server URL folder itself.
                var folderNames = path.Split('\\');
                foreach (var p in folderNames)
                {
                    try
                    {
                        folder = folder.GetFolder(p);
                    }
                    catch (NotFoundException)
                    {
                        //create a new folder then
                        folder = folder.CreateFolder(p);
                    }
                }
            }

            IResource resource = folder.CreateResource(fileName);
            resource.TimeOut = 36000000;
            resource.SendChunked = true;

            try
            {
                // stream.Length sets the upload size up front, which both FileStream and
                // MemoryStream support.
                using (Stream file = resource.GetWriteStream(stream.Length))
                {
                    int bytesRead;
                    byte[] buffer = new byte[1024 * 1024];

                    while ((bytesRead = stream.Read(buffer, 0, 1024 * 1024)) > 0)
                    {
                        file.Write(buffer, 0, bytesRead);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Source.CloudStorage, e, Utils.Format("Failed to upload file ({0}) : server error", fileName));
            }

            return false;
        }
    }
}
