using System;
using ManagedLogging;

namespace DM2WebLib
{
    /// <summary>
    /// Logger of the plug-in. Each call passes a "Class::Method" tag, a level (lower is more
    /// important), a string.Format pattern and its arguments. A message is written when its level
    /// is at or below the logger's level (ManagedLogger.LogLevel); errors are always written. The default 1 writes errors
    /// and level-1 messages only. Lines go to standard error through a ManagedLogger.
    /// </summary>
    public class EvDebugDM2Wrapper
    {
        /// <summary>
        /// Level of Error and logException: always at or below any level.
        /// </summary>
        private const int ErrorLevel = 0;

        /// <summary>
        /// From this level on, IsVerbose is true.
        /// </summary>
        private const int VerboseLevel = 5;

        private readonly ManagedLogger logger = new ManagedLogger();

        public EvDebugDM2Wrapper()
        {
            logger.Initialize("SolrIRPlugin");
        }

        /// <summary>
        /// True when the level is high enough (5 or more) for the detailed messages, so callers can
        /// skip building expensive log text otherwise.
        /// </summary>
        public bool IsVerbose
        {
            get { return GetLogLevel() >= VerboseLevel; }
        }

        /// <summary>
        /// The configured level: the highest level that is written.
        /// </summary>
        public int GetLogLevel()
        {
            return logger.GetLogLevel;
        }

        /// <summary>
        /// Writes the message when level is at or below the logger's level.
        /// </summary>
        public void DebugLvl(string function, int level, string format, params object[] args)
        {
            logger.LogFunction(level, function, 0UL, format, args);
        }

        /// <summary>
        /// Same as the int overload, for levels given as uint.
        /// </summary>
        public void DebugLvl(string function, uint level, string format, params object[] args)
        {
            logger.LogFunction((int)level, function, 0UL, format, args);
        }

        /// <summary>
        /// Writes the message with the job id when level is at or below the logger's level.
        /// </summary>
        public void DebugLvl(string function, int level, ulong jobId, string format, params object[] args)
        {
            logger.LogFunction(level, function, jobId, format, args);
        }

        /// <summary>
        /// Writes an error message; always written.
        /// </summary>
        public void Error(string function, string format, params object[] args)
        {
            logger.LogFunction(ErrorLevel, function, 0UL, format, args);
        }

        /// <summary>
        /// Writes the exception with its message, stack and inner exceptions; always written.
        /// </summary>
        public void logException(string function, Exception ex)
        {
            logger.LogFunction(ErrorLevel, function, 0UL, "Exception: {0}", ex);
        }
    }
}
