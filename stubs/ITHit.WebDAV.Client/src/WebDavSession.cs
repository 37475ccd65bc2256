// Stand-in for the session class of the WebDAV client library (namespace ITHit.WebDAV.Client), which no
// registry here serves: it sends the WebDAV requests over HttpWebRequest with the session's credentials.
using System;
using System.Net;
using ITHit.WebDAV.Client.Exceptions;

namespace ITHit.WebDAV.Client
{
    public class WebDavSession
    {
        /// <summary>
        /// The licence key is kept as given; nothing checks it.
        /// </summary>
        public WebDavSession(string license)
        {
            License = license;
        }

        internal string License { get; }

        public ICredentials Credentials { get; set; }

        /// <summary>
        /// Throws UnauthorizedException or NotFoundException when the server refuses the folder.
        /// </summary>
        public IFolder OpenFolder(string url)
        {
            return Folder.Open(this, new Uri(url.EndsWith("/") ? url : url + "/"));
        }

        internal HttpWebRequest CreateRequest(Uri uri, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = Credentials;
            request.PreAuthenticate = true;
            return request;
        }

        /// <summary>
        /// Sends a request without a body and checks its answer.
        /// </summary>
        internal void Send(HttpWebRequest request)
        {
            request.ContentLength = 0;
            GetResponse(request);
        }

        /// <summary>
        /// HTTP 401 becomes UnauthorizedException and 404 NotFoundException; other failures stay WebException.
        /// </summary>
        internal static void GetResponse(HttpWebRequest request)
        {
            try
            {
                request.GetResponse().Close();
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                response.Close();
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedException(request.RequestUri + ": " + e.Message, e);
                }

                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new NotFoundException(request.RequestUri + ": " + e.Message, e);
                }

                throw;
            }
        }
    }
}
