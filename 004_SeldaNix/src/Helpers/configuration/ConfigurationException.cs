/*
 * Thrown by configuration loading for invalid settings; carries only a message.
 */
using System;

namespace SeldaNix.Helpers.configuration
{
    class ConfigurationException : Exception
    {
        public ConfigurationException(String msg) : base(msg){}
    }
}
