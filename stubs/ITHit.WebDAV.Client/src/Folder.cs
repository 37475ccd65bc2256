// Stand-in for the folder type of the WebDAV client library (namespace ITHit.WebDAV.Client), which no
// registry here serves: a WebDAV collection, found with PROPFIND and created with MKCOL.
using System;

namespace ITHit.WebDAV.Client
{
    public interface IFolder
    {
        /// <summary>
        /// Throws NotFoundException when the server has no such folder.
        /// </summary>
        IFolder GetFolder(string name);

        IFolder CreateFolder(string name);

        /// <summary>
        /// Sends nothing yet; the resource's write stream stores the file.
        /// </summary>
        IResource CreateResource(string name);
    }

    internal class Folder : IFolder
    {
        private readonly WebDavSession _session;
        private readonly Uri _uri;

        private Folder(WebDavSession session, Uri uri)
        {
            _session = session;
            _uri = uri;
        }

        internal static Folder Open(WebDavSession session, Uri uri)
        {
            var request = session.CreateRequest(uri, "PROPFIND");
            request.Headers.Add("Depth", "0");
            session.Send(request);
            return new Folder(session, uri);
        }

        public IFolder GetFolder(string name)
        {
            return Open(_session, Child(name, "/"));
        }

        public IFolder CreateFolder(string name)
        {
            var uri = Child(name, "/");
            _session.Send(_session.CreateRequest(uri, "MKCOL"));
            return new Folder(_session, uri);
        }

        public IResource CreateResource(string name)
        {
            return new Resource(_session, Child(name, ""));
        }

        private Uri Child(string name, string end)
        {
            return new Uri(_uri, Uri.EscapeDataString(name) + end);
        }
    }
}
