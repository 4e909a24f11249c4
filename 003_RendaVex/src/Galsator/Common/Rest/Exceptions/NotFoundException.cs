using System;

namespace Galsator.Common.Rest.Exceptions
{
    /// <summary>
    /// The server answered 404 for the requested resource.
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}
