using System;

namespace SeldaNix.Helpers.configuration
{
    /// <summary>
    /// Proxy settings nested inside Config.
    /// </summary>
    class ProxyInfo
    {
        public Uri Uri;
        public string Username;
        public string Password;

        public override string ToString()
        {
            return $"Uri: {Uri}, Username: {Username}, Password: {Password}";
        }
    }
}
