using System;
using System.Reflection;
using SeldaNix.Helpers.log;

namespace SeldaNix.Helpers.configuration
{
    /// <summary>
    /// Filled by ConfigurationManager.LoadValues, which sets each public property from the
    /// appSettings key of the same name. Every property type must be one that LoadValues supports,
    /// or loading throws.
    /// </summary>
    class Config : IConfig
    {
        public string BaseUrl { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public bool PreallocateFiles { get; set; }
        public string EncryptionKey { get; set; }
        public Guid Token { get; set; }
        public LogLevel LogLevel { get; set; }
        public string ExceptionEmailAddress { get; set; }
        public ProxyInfo ProxyInfo { get; set; }

        /// <summary>
        /// Gets a list of the properties and their values formatted as key=value pairs joined by ';'.
        /// Redacted the encryption key. Used for diagnostic logging and exception reports
        /// </summary>
        /// <returns></returns>
        public string GetSummary()
        {
            // Each entry is written as "Name=value" and the entries are joined with "; ". The
            // redaction works by exact name match, so renaming EncryptionKey would expose it.
            var properties = typeof(Config).GetProperties();
            var pairs = new string[properties.Length];

            for (var i = 0; i < properties.Length; i++)
            {
                var key = properties[i].Name;
                var value = $"{properties[i].GetValue(this)}";
                if (key == "EncryptionKey")
                {
                    value = "--redacted--";
                }

                pairs[i] = key + "=" + value;
            }
            return string.Join("; ", pairs);
        }
    }
}
