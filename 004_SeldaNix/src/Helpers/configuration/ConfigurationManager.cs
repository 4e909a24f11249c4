/*
 * Fills a Config by reflecting over its public properties and reading each from AppSettings.
 * LoadValues converts each raw string by property type, recursing for ProxyInfo, and throws
 * ConfigurationException on bad values or unsupported types. LoadConfig runs this and publishes
 * the result through Instance.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace SeldaNix.Helpers.configuration
{
    class ConfigurationManager
    {
        /// <summary>
        /// Null until LoadConfig succeeds; ActualLogger copies this value when constructed, so
        /// loggers made earlier hold null.
        /// </summary>
        public static IConfig Instance { get; private set; }

        /// <summary>
        /// Prefix plus property name forms each AppSettings key, e.g. prefix "" and Token gives key
        /// "Token".
        /// </summary>
        private static void LoadValues(Type type, object instance, string prefix)
        {
            foreach (var prop in type.GetProperties())
            {
                var name = prop.Name;
                var configName = prefix + name;

                // A missing key yields null, which fails the int, bool and enum parses below.
                var value = System.Configuration.ConfigurationManager.AppSettings[configName];
                var propertyType = prop.PropertyType;

                if (propertyType == typeof(int))
                {
                    if (!int.TryParse(value, out var iv))
                        throw new ConfigurationException($"Configuration value {configName} is invalid. Expecting an int, found: {value}");

                    prop.SetValue(instance, iv);
                }
                else if (propertyType == typeof(string))
                {
                    // Strings are stored as read, so a missing key leaves null.
                    prop.SetValue(instance, value);
                }
                else if (propertyType == typeof(bool))
                {
                    if (!bool.TryParse(value, out var bv))
                        throw new ConfigurationException($"Configuration value {configName} is invalid. Expecting a bool, found: {value}");

                    prop.SetValue(instance, bv);
                    
                }
                else if (propertyType.IsEnum)
                {
                    object ev;
                    try
                    {
                        ev = Enum.Parse(propertyType, value);
                    }
                    catch (Exception)
                    {
                        throw new ConfigurationException(
                            $"Configuration value {configName} is invalid. Expecting an enum ({propertyType}), found: {value}");
                    }

                    prop.SetValue(instance, ev);
                }
                else if (propertyType == typeof(Uri))
                {
                    // Only an exact empty string maps to null; other values must form an absolute
                    // URI or the constructor throws.
                    if (value == string.Empty)
                    {
                        prop.SetValue(instance, null);
                    }
                    else
                    {
                        var uv = new Uri(value);

                        prop.SetValue(instance, uv);
                    }
                }
                else if (propertyType == typeof(Guid))
                {
                    // Missing or malformed values become Guid.Empty instead of throwing.
                    prop.SetValue(instance, Guid.TryParse(value, out var gv) ? gv : Guid.Empty);
                }
                else if (propertyType == typeof(ProxyInfo))
                {
                    var proxyInfo = new ProxyInfo();

                    // Nested keys use the fixed prefix "ProxyInfo", giving ProxyInfoUri,
                    // ProxyInfoUsername and ProxyInfoPassword.
                    LoadValues(typeof(ProxyInfo), proxyInfo, "ProxyInfo");

                    prop.SetValue(instance, proxyInfo);
                }
                else
                {
                    throw new ConfigurationException($"Field {name} is an unsupported type: {propertyType}");
                }
            }
        }

        public static IConfig LoadConfig()
        {
            var config = new Config();

            LoadValues(typeof(Config), config, "");

            // Published only after every property loads, so a thrown ConfigurationException leaves
            // any earlier Instance in place.
            Instance = config;

            return config;
        }
    }
}
