using System;

namespace Galsator.Common.Rest.Exceptions
{
    /// <summary>
    /// The server could not be reached.
    /// </summary>
    public class ServiceNotAvailableException : Exception
    {
        public ServiceNotAvailableException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
