/*
 * Read-only settings contract covering endpoint, retry, file, encryption, token, logging and proxy
 * options, plus a text summary of them.
 */
#region

using System;
using SeldaNix.Helpers.log;

#endregion

namespace SeldaNix.Helpers.configuration
{
    internal interface IConfig
    {
        string BaseUrl { get; }
        string ExceptionEmailAddress { get; }
        int RetryCount { get; }
        /// <summary>
        /// No unit is stated for RetryDelay; only implementations define it.
        /// </summary>
        int RetryDelay { get; }

        bool PreallocateFiles { get; }

        string EncryptionKey { get; }


        Guid Token { get; }
        LogLevel LogLevel { get; }
        ProxyInfo ProxyInfo { get; }

        string GetSummary();
    }
}
