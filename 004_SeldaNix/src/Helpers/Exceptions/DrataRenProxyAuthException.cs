/*
 * A DrataRenException subtype for proxy authentication failures; constructor arguments pass
 * unchanged to the base.
 */
using System;

namespace SeldaNix.Helpers.Exceptions
{
    class DrataRenProxyAuthException : DrataRenException
    {
        public DrataRenProxyAuthException(Exception srcException, string debugTrace) : base(srcException, debugTrace)
        {
        }
    }
}
