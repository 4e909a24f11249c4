/*
 * Custom exception that carries a message and can optionally wrap the exception that caused it as
 * its inner exception.
 */
using System;

namespace SeldaNix.Helpers.Exceptions
{
    class ApiException : Exception
    {
        public ApiException(string msg, Exception e) : base(msg, e)
        {
        }

        public ApiException(string msg) : base(msg)
        {
        }
    }
}
