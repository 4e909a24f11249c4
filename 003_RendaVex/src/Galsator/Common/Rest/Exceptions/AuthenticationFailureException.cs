using System;

namespace Galsator.Common.Rest.Exceptions
{
    /// <summary>
    /// The server answered 401: the token is missing, expired or wrong.
    /// </summary>
    public class AuthenticationFailureException : Exception
    {
        public AuthenticationFailureException(string message) : base(message)
        {
        }
    }
}
