// Stand-in for the exceptions of the WebDAV client library (namespace ITHit.WebDAV.Client.Exceptions), which
// no registry here serves: the server's HTTP 401 and 404 answers.
using System;

namespace ITHit.WebDAV.Client.Exceptions
{
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class NotFoundException : Exception
    {
        public NotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
