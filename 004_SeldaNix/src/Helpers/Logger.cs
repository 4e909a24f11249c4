/*
 * Appends timestamped lines to a log.txt file in a logs folder beside the assembly, keeping one
 * rotated copy once the file grows past a size limit. A lazily created shared instance builds the
 * path from the assembly directory and creates the folder. Each Log call first checks the size and
 * may rename the file to a copy with OLD appended, then opens, appends and closes the file. Errors
 * in every public path are swallowed, so logging never throws to callers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SeldaNix.Helpers
{
    public class Logger
    {
        public string LogFileFullName;
        public const bool EnablePerformanceLogging = false;
        /// <summary>
        /// Log already catches every exception, so this try adds nothing beyond calling Log.
        /// </summary>
        public void PerformanceLog(string text)
        {
            try
            {
                Log(text);
            }
            catch (Exception)
            {
                ;
            }
        }
        private const int MaxLogFileSize = 500000;
        private static Logger _instance;
        public static Logger Instance
        {
            get
            {
                // The instance is created on first access and again after Reset clears it.
                return _instance ?? (_instance = new Logger());
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so Instantiate can already read this
        /// path.
        /// </summary>
        public string LogFileBase = Utils.AssemblyDirectory + @"\logs";
        public Logger()
        {
            Instantiate(@"log.txt");
        }

        /// <summary>
        /// intialize the log file specified
        /// </summary>
        private void Instantiate(string fileName)
        {
            // With the default name this gives the assembly directory followed by \logs\log.txt.
            LogFileFullName = LogFileBase + @"\" + fileName;
            InitializeLog();
        }
        /// <summary>
        /// delete the log file
        /// </summary>
        public void ClearLog()
        {
            try
            {
                var fileInfo = new FileInfo(LogFileFullName);
                if (fileInfo.Exists)
                    fileInfo.Delete();
            }
            catch (Exception)
            {
                ;
            }
        }
        


        /// <summary>
        /// Writes a timestamped line to the log file, after checking the log file size.
        /// </summary>
        /// <param name="logText"></param>
        public void Log(string logText)
        {
            try
            {
                // Rotation runs before the write, so the new line lands in the fresh file rather
                // than the oversized one.
                CheckLogFileSize();
                string timeStamp = Now() + " : ";
                string newLine = logText + "\r\n";

                // Opening with append true creates the file if rotation or ClearLog removed it.
                WriteFile(LogFileFullName, timeStamp + newLine, Encoding.Default, true);
            }
            catch (Exception)
            {
                ;
            }
        }

        /// <summary>
        /// Write a file (Currently only used with the log file.)
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="contents"></param>
        /// <param name="encoding"></param>
        /// <param name="append"></param>
        public static void WriteFile(string filename, string contents, Encoding encoding, bool append)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(filename, append, encoding);
                sw.Write(contents);
            }
            catch (Exception)
            {
                // Any failure becomes a plain Exception without the original details, and Log
                // swallows it.
                throw new Exception();
            }
            finally
            {
                // Closing in finally releases the file handle even when Write fails, so the next
                // call can reopen it.
                if (sw != null) sw.Close();
            }
        }


        // Dates and Times//


        /// <summary>
        /// Get a full accurate timestamp with milliseconds.
        /// </summary>
        /// <returns></returns>
        private static string Now()
        {
            string year;
            string month;
            string day;
            string hour;
            string minute;
            string second;
            string millisecond;

            // The timestamp is built from UTC, so entries do not shift with the machine's time
            // zone.
            DateTime now = DateTime.Now.ToUniversalTime();

            year = now.Year.ToString(CultureInfo.InvariantCulture);

            month = now.Month.ToString(CultureInfo.InvariantCulture);
            if (month.Length < 2)
            {
                month = "0" + month;
            }

            day = now.Day.ToString(CultureInfo.InvariantCulture);
            if (day.Length < 2)
            {
                day = "0" + day;
            }

            hour = now.Hour.ToString(CultureInfo.InvariantCulture);
            if (hour.Length < 2)
            {
                hour = "0" + hour;
            }

            minute = now.Minute.ToString(CultureInfo.InvariantCulture);
            if (minute.Length < 2)
            {
                minute = "0" + minute;
            }

            second = now.Second.ToString(CultureInfo.InvariantCulture);
            if (second.Length < 2)
            {
                second = "0" + second;
            }

            millisecond = now.Millisecond.ToString(CultureInfo.InvariantCulture);
            // Milliseconds need three digits, so this loop may pad twice, turning 7 into "007",
            // whereas the other parts pad only once, turning 3 into "03".
            while (millisecond.Length < 3)
            {
                millisecond = "0" + millisecond;
            }

            // The result is year, two-digit month and day, a dot, then hours, minutes, seconds and
            // milliseconds with " UTC".
            string myDateTime = year + month + day + ".";
            myDateTime = myDateTime + hour + ":" + minute + ":" + second + "." + millisecond + " UTC";

            return myDateTime;
        }

        /// <summary>
        /// Checks the log file size and moves the log file to an OLD copy if it gets too big.
        /// </summary>
        private void CheckLogFileSize()
        {
            var fileInfo = new FileInfo(LogFileFullName);
            if (!fileInfo.Exists)
                return;
            long logFileSize = fileInfo.Length;
            // The limit is in bytes, so rotation starts once the file passes 500000 bytes.
            if (logFileSize > MaxLogFileSize)
            {
                // Each step has its own try so one failure does not stop the rest; if the old copy
                // cannot be deleted, the move fails and writing continues in the large file.
                try
                {
                    File.Delete(LogFileFullName + @"OLD");
                }
                catch { }
                try
                {
                    File.Move(LogFileFullName, LogFileFullName + @"OLD");
                }
                catch { }
                try
                {
                    // This only recreates the logs folder, and the next WriteFile creates the new
                    // file.
                    InitializeLog();
                }
                catch { }
            }
        }

        private void InitializeLog()
        {
            try
            {
                Directory.CreateDirectory(LogFileBase);
            }
            catch (Exception)
            {
                ;
            }
        }



        public void Reset()
        {
            // Only the static reference is cleared; the next Instance access builds a new Logger
            // and reruns folder creation.
            _instance = null;
        }


    }
}
