using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace JALLATIX.EIVS.CoreService
{
    /// <summary>
    /// The process log. Lines go to the file that the setting LogFile names (relative to the
    /// program's folder), with time, level and thread; the setting LogLevel, or SetLogLevel,
    /// sets the lowest level that is written.
    /// </summary>
    public static class LogService
    {
        private enum Level { Debug, Info, Error, Fatal }

        private static readonly object fileLock = new object();

        private static string logFile;

        private static Level threshold;

        static LogService()
        {
            Reload();
        }

        /// <summary>
        /// Takes the log file and level from the settings again.
        /// </summary>
        public static void Reload()
        {
            string file = ConfigurationManager.AppSettings["LogFile"];
            logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(file) ? "RemoteService.log" : file);
            threshold = Level.Debug;
            SetLogLevel(ConfigurationManager.AppSettings["LogLevel"]);
        }

        /// <summary>
        /// "ALL" and "DEBUG" write every line, "INFO" drops debug lines, "ERROR" keeps errors and
        /// fatal lines only. Any other value leaves the level as it is.
        /// </summary>
        public static void SetLogLevel(string level)
        {
            switch ((level ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "ALL":
                case "DEBUG":
                    threshold = Level.Debug;
                    break;
                case "INFO":
                    threshold = Level.Info;
                    break;
                case "ERROR":
                    threshold = Level.Error;
                    break;
            }
        }

        public static void Debug(string message)
        {
            Write(Level.Debug, message);
        }

        public static void DebugFormatted(string format, params object[] args)
        {
            Write(Level.Debug, Format(format, args));
        }

        public static void Info(string message)
        {
            Write(Level.Info, message);
        }

        public static void InfoFormatted(string format, params object[] args)
        {
            Write(Level.Info, Format(format, args));
        }

        public static void Error(string message)
        {
            Write(Level.Error, message);
        }

        public static void Error(Exception ex)
        {
            Write(Level.Error, Convert.ToString(ex));
        }

        public static void Error(string message, Exception ex)
        {
            Write(Level.Error, message + " " + ex);
        }

        public static void Fatal(string message)
        {
            Write(Level.Fatal, message);
        }

        /// <summary>
        /// Logs the calling method and its arguments; the returned watch goes to DebugLeave.
        /// </summary>
        public static Stopwatch DebugEnter(params object[] args)
        {
            Write(Level.Debug, "Enter " + CallerName() + "(" + string.Join(", ", args.Select(a => Convert.ToString(a))) + ")");
            return Stopwatch.StartNew();
        }

        public static void DebugLeave(Stopwatch start, object result)
        {
            Write(Level.Debug, "Leave " + CallerName() + " after " + start.ElapsedMilliseconds + " ms: " + result);
        }

        private static string CallerName()
        {
            var method = new StackFrame(2).GetMethod();
            return method == null ? string.Empty : method.Name;
        }

        /// <summary>
        /// Extra arguments are ignored by string.Format; a format that asks for more than it is
        /// given keeps its text and gets the arguments appended.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }

        private static void Write(Level level, string message)
        {
            if (level < threshold)
            {
                return;
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}", DateTime.Now, level.ToString().ToUpperInvariant(), Thread.CurrentThread.ManagedThreadId, message, Environment.NewLine);
            lock (fileLock)
            {
                try
                {
                    File.AppendAllText(logFile, line);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is dropped; logging never stops the caller.
                }
            }
        }
    }
}
