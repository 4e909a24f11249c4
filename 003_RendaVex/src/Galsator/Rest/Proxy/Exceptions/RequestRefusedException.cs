using System;
using System.Net;

namespace Galsator.Rest.Proxy.Exceptions
{
    /// <summary>
    /// The server refused a request (400, 403, 405, 409 or a server error). Message is the
    /// server's own text, which callers match (for example "checked out").
    /// </summary>
    public class RequestRefusedException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public RequestRefusedException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
