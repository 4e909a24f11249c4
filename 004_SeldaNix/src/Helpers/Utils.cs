/*
 * Gives lenient number parsing that turns null or unparsable input into zero, the directory of the
 * executing assembly, and a lookup of enum Description attributes. Logger uses AssemblyDirectory
 * to place its log folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace SeldaNix.Helpers
{
    /// <summary>
    /// Provides Utility functions
    /// </summary>
    public static class Utils
    {
        [DebuggerStepThrough]
        public static double SafeDouble(string o)
        {
            double returnValue;

            // When parsing fails, TryParse sets the out value to 0, so "abc", null or an
            // out-of-range number all return 0, and the current culture decides the decimal
            // separator.
            double.TryParse(o, out returnValue);
            return returnValue;
        }

        [DebuggerStepThrough]
        public static double SafeDouble(Object o)
        {
            // Null returns 0 without calling ToString, and anything else is parsed from its string
            // form.
            return (o == null) ? 0 : SafeDouble(o.ToString());
        }

        [DebuggerStepThrough]
        public static int SafeInt(string o)
        {
            int returnValue;

            // Text with a fraction, such as "3.5", does not parse as an int and gives 0.
            int.TryParse(o, out returnValue);
            return returnValue;
        }

        [DebuggerStepThrough]
        public static int SafeInt(Object o)
        {
            return (o == null) ? 0 : SafeInt(o.ToString());
        }

        [DebuggerStepThrough]
        public static long SafeLong(string o)
        {
            long returnValue;

            long.TryParse(o, out returnValue);
            return returnValue;
        }

        [DebuggerStepThrough]
        public static long SafeLong(Object o)
        {
            return (o == null) ? 0 : SafeLong(o.ToString());
        }  

      

        /// <summary>
        /// Gets Dll Path
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                // CodeBase is a file URI, so escaped characters such as %20 are decoded to get a
                // usable path.
                string path = Uri.UnescapeDataString(uri.Path);
                // Removing the file name leaves the folder that contains the assembly.
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Gets the Description attribute on enum values or use enum value as string
        /// </summary>
        /// <param name="value">The enum whose description is required</param>         
        /// <returns>The description or the enum value as string</returns>
        public static string GetDescription(this Enum value)
        {
            try
            {

                if (value == null)
                    return null;

                // The field is looked up by the value's name, and a value with no field of that
                // name makes this null, so the attribute lookup throws and the catch wraps it.
                FieldInfo field = value.GetType().GetField(value.ToString());

                var attribute = Attribute.GetCustomAttribute(
                    field,
                    typeof(DescriptionAttribute)) as DescriptionAttribute;

                // Without a Description attribute the enum member name itself is returned.
                return attribute == null ? value.ToString() : attribute.Description;

            }
            catch (Exception ex)
            {
                throw new DrataRenException(ex, "Utils::GetDescription()");
            }

        }

        public static System.Drawing.Color SwBlueColor()
        {
            // The three-argument FromArgb gives a fully opaque color.
            return System.Drawing.Color.FromArgb(80, 145, 205);
        }
    }
}
