/*
 * A DrataRenException subtype for socket failures; constructor arguments pass unchanged to the
 * base.
 */
using System;

namespace SeldaNix.Helpers.Exceptions
{
    class DrataRenSocketException : DrataRenException
    {
        public DrataRenSocketException(Exception srcException, string debugTrace) : base(srcException, debugTrace)
        {
        }
    }
}
