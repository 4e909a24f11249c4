/*
 * Holds the proxy address and credentials that ConfigurationManager fills; ToString writes all
 * three values on one line.
 */
using System;

namespace SeldaNix.Helpers.configuration
{
    class ProxyInfo
    {
        public Uri Uri { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public override string ToString()
        {
            return $"Uri: {Uri}, Username: {Username}, Password: {Password}";
        }
    }
}
