using System;

namespace Galsator.Common.Exceptions
{
    /// <summary>
    /// The server refused a folder or file name because the name is already taken in that folder.
    /// </summary>
    public class InvalidNameException : Exception
    {
        public InvalidNameException(string message) : base(message)
        {
        }
    }
}
