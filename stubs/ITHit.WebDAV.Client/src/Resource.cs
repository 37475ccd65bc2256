// Stand-in for the resource (file) type of the WebDAV client library (namespace ITHit.WebDAV.Client), which
// no registry here serves: a file stored on the server with PUT.
using System;
using System.IO;
using System.Net;

namespace ITHit.WebDAV.Client
{
    public interface IResource
    {
        /// <summary>
        /// Milliseconds allowed for the upload.
        /// </summary>
        int TimeOut { get; set; }

        bool SendChunked { get; set; }

        /// <summary>
        /// The returned stream sends the file; closing it waits for the server's answer and throws when the
        /// server refuses the file.
        /// </summary>
        Stream GetWriteStream(long contentLength);
    }

    internal class Resource : IResource
    {
        private readonly WebDavSession _session;
        private readonly Uri _uri;

        internal Resource(WebDavSession session, Uri uri)
        {
            _session = session;
            _uri = uri;
            TimeOut = 100000;
        }

        public int TimeOut { get; set; }

        public bool SendChunked { get; set; }

        public Stream GetWriteStream(long contentLength)
        {
            var request = _session.CreateRequest(_uri, "PUT");
            request.Timeout = request.ReadWriteTimeout = TimeOut;
            request.SendChunked = SendChunked;
            if (!SendChunked)
            {
                request.ContentLength = contentLength;
            }

            return new WriteStream(request, request.GetRequestStream());
        }

        private class WriteStream : Stream
        {
            private readonly HttpWebRequest _request;
            private readonly Stream _stream;

            internal WriteStream(HttpWebRequest request, Stream stream)
            {
                _request = request;
                _stream = stream;
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);
            public override void Flush() => _stream.Flush();
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _stream.Close();
                    WebDavSession.GetResponse(_request);
                }

                base.Dispose(disposing);
            }
        }
    }
}
