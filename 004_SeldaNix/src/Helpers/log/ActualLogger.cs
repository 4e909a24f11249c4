using System;
using SeldaNix.Helpers.configuration;

namespace SeldaNix.Helpers.log
{
    /// <summary>
    /// Console logger that filters messages by LogLevel. The level is taken from the loaded
    /// configuration on first use unless SetLevel is called earlier.
    /// </summary>
    class ActualLogger : ILogger
    {
        /// <summary>
        /// Sets the actual log level.
        /// </summary>
        /// <param name="logLevel">The log level.</param>
        public void SetLevel(LogLevel logLevel)
        {
            // Setting LogLevel.Unknown makes the next write copy the level from Config again.
            _logLevel = logLevel;
        }

        /// <summary>
        /// This will write the message to our info log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        public void Info(string msg)
        {
            Log(msg, LogLevel.Info);
        }

        /// <summary>
        /// This will write the message to our info log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        public void Info(string msg, object o1)
        {
            Log(msg, LogLevel.Info, o1);
        }

        /// <summary>
        /// This will write the message to our info log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        public void Info(string msg, object o1, object o2)
        {
            Log(msg, LogLevel.Info, o1, o2);
        }

        /// <summary>
        /// This will write the message to our info log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <param name="o3"></param>
        public void Info(string msg, object o1, object o2, object o3)
        {
            Log(msg, LogLevel.Info, o1, o2, o3);
        }

        /// <summary>
        /// This will write the message to our info log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o"></param>
        public void Info(string msg, params object[] o)
        {
            Log(msg, LogLevel.Info, o);
        }

        /// <summary>
        /// This will write the message to our debug log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        public void Debug(string msg)
        {
            Log(msg, LogLevel.Debug);
        }

        /// <summary>
        /// This will write the message to our debug log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        public void Debug(string msg, object o1)
        {
            Log(msg, LogLevel.Debug, o1);
        }

        /// <summary>
        /// This will write the message to our debug log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        public void Debug(string msg, object o1, object o2)
        {
            Log(msg, LogLevel.Debug, o1, o2);
        }

        /// <summary>
        /// This will write the message to our debug log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <param name="o3"></param>
        public void Debug(string msg, object o1, object o2, object o3)
        {
            Log(msg, LogLevel.Debug, o1, o2, o3);
        }

        /// <summary>
        /// This will write the message to our debug log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o"></param>
        public void Debug(string msg, params object[] o)
        {
            Log(msg, LogLevel.Debug, o);
        }

        /// <summary>
        /// This will write the message to our warn log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        public void Warn(string msg)
        {
            Log(msg, LogLevel.Warn);
        }

        /// <summary>
        /// This will write the message to our warn log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        public void Warn(string msg, object o1)
        {
            Log(msg, LogLevel.Warn, o1);
        }

        /// <summary>
        /// This will write the message to our warn log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        public void Warn(string msg, object o1, object o2)
        {
            Log(msg, LogLevel.Warn, o1, o2);
        }

        /// <summary>
        /// This will write the message to our warn log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <param name="o3"></param>
        public void Warn(string msg, object o1, object o2, object o3)
        {
            Log(msg, LogLevel.Warn, o1, o2, o3);
        }

        /// <summary>
        /// This will write the message to our warn log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o"></param>
        public void Warn(string msg, params object[] o)
        {
            Log(msg, LogLevel.Warn, o);
        }

        /// <summary>
        /// This will write the message to our error log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        public void Error(string msg)
        {
            Log(msg, LogLevel.Error);
        }

        /// <summary>
        /// This will write the message to our error log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        public void Error(string msg, object o1)
        {
            Log(msg, LogLevel.Error, o1);
        }

        /// <summary>
        /// This will write the message to our error log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        public void Error(string msg, object o1, object o2)
        {
            Log(msg, LogLevel.Error, o1, o2);
        }

        /// <summary>
        /// This will write the message to our error log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <param name="o3"></param>
        public void Error(string msg, object o1, object o2, object o3)
        {
            Log(msg, LogLevel.Error, o1, o2, o3);
        }

        /// <summary>
        /// This will write the message to our error log if appropriate
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="o"></param>
        public void Error(string msg, params object[] o)
        {
            Log(msg, LogLevel.Error, o);
        }

        /// <summary>
        /// The formatting overloads test the level before formatting, so suppressed messages skip
        /// the cost of string.Format.
        /// </summary>
        private void Log(string msg, LogLevel level, object o)
        {
            // A message is dropped when the logger's level compares lower than the message's
            // level. The enum order therefore defines verbosity.
            if (Level < level)
                return;

            // string.Format throws FormatException when msg refers to a placeholder index beyond
            // the supplied arguments.
            Log(string.Format(msg, o), level);
        }

        private void Log(string msg, LogLevel level, object o1, object o2)
        {
            if (Level < level)
                return;

            Log(string.Format(msg, o1, o2), level);
        }

        private void Log(string msg, LogLevel level, object o1, object o2, object o3)
        {
            if (Level < level)
                return;

            Log(string.Format(msg, o1, o2, o3), level);
        }

        /// <summary>
        /// This overload also receives the params arrays from the public methods, so each argument
        /// lines up with its own {n} placeholder.
        /// </summary>
        private void Log(string msg, LogLevel level, params object[] o)
        {
            if (Level < level)
                return;

            Log(string.Format(msg, o), level);
        }

        /// <summary>
        /// This is the only method that writes. Every public overload ends here with the text
        /// already formatted.
        /// </summary>
        private void Log(string msg, LogLevel level)
        {
            // The level is resolved lazily on the first write. This picks up the configured level
            // unless SetLevel has already been called.
            if (_logLevel == LogLevel.Unknown)
            {
                _logLevel = Config.LogLevel;
            }

            if (_logLevel < level)
                return;

            // The output is the local time, then the level name in brackets, then the message, for
            // example "[...] [Warn] text".
            Console.WriteLine($@"[{DateTime.Now}] [{level}] {msg}");
        }
        /// <summary>
        /// Instance is read once when the logger is created, so LoadConfig has to run before any
        /// logger is constructed.
        /// </summary>
        internal IConfig Config = ConfigurationManager.Instance;
        private LogLevel _logLevel = LogLevel.Unknown;
        private LogLevel Level => _logLevel == LogLevel.Unknown ? Config.LogLevel : _logLevel;
    }

}
