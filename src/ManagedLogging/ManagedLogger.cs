using System;

namespace ManagedLogging
{
    /// <summary>
    /// Log sink that writes one line per message to standard error. A message is written only when
    /// its level is at or below LogLevel; lower levels are more important. The default LogLevel 1
    /// lets only level-1 (error) messages and below through, so the log stays quiet unless the
    /// level is raised.
    /// </summary>
    public class ManagedLogger
    {
        /// <summary>
        /// Level of the calls that pass none (Log and LogFunction without a level).
        /// </summary>
        private const int DefaultMessageLevel = 1;

        /// <summary>
        /// Area of the product the messages belong to; written in each line.
        /// </summary>
        public string Focus { get; set; }

        /// <summary>
        /// Application name written in each line.
        /// </summary>
        public string LoggerApplicationName { get; set; }

        /// <summary>
        /// Highest message level that is written. The default 1 writes errors only.
        /// </summary>
        public int LogLevel { get; set; } = 1;

        /// <summary>
        /// The configured level (same as LogLevel).
        /// </summary>
        public int GetLogLevel
        {
            get { return LogLevel; }
        }

        /// <summary>
        /// Sets the application name written in each line.
        /// </summary>
        public void Initialize(string application)
        {
            LoggerApplicationName = application;
        }

        /// <summary>
        /// Standard error is always shared between writers, so this has no effect.
        /// </summary>
        public void setAccessMethodShared(bool isShared)
        {
        }

        /// <summary>
        /// Writes a message at level 1.
        /// </summary>
        public void Log(string message, params object[] args)
        {
            Write(DefaultMessageLevel, null, 0UL, message, args);
        }

        /// <summary>
        /// Writes a message at the given level for a job.
        /// </summary>
        public void Log(int level, ulong jobId, string message, params object[] args)
        {
            Write(level, null, jobId, message, args);
        }

        /// <summary>
        /// Writes a message of a function at level 1.
        /// </summary>
        public void LogFunction(string function, ulong jobId, string message, params object[] args)
        {
            Write(DefaultMessageLevel, function, jobId, message, args);
        }

        /// <summary>
        /// Writes a message of a function at the given level.
        /// </summary>
        public void LogFunction(int level, string function, ulong jobId, string message, params object[] args)
        {
            Write(level, function, jobId, message, args);
        }

        /// <summary>
        /// Formats with string.Format. A pattern that does not fit its arguments is written as it
        /// is, followed by the arguments, instead of throwing.
        /// </summary>
        public static string FormatMessage(string format, object[] args)
        {
            if (format == null)
            {
                format = string.Empty;
            }
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " [" + string.Join(", ", args) + "]";
            }
        }

        private void Write(int level, string function, ulong jobId, string message, object[] args)
        {
            if (level > LogLevel)
            {
                return;
            }
            // Line: time pid tid app focus job level function message
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3} {4} {5} [{6}] {7} {8}",
                DateTime.Now, Environment.ProcessId, Environment.CurrentManagedThreadId,
                LoggerApplicationName, Focus, jobId, level, function, FormatMessage(message, args));
            Console.Error.WriteLine(line);
        }
    }
}
