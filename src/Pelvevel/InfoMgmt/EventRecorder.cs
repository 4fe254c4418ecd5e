/*
 * Wraps a ManagedLogging.ManagedLogger so that exceptions raised while logging stay inside this
 * class. Each logging method forwards to one of the logger's Log or LogFunction overloads inside a
 * try/catch, and hands any exception to logEventViewer, which reports only the first one. The
 * logger field stays null until the three-argument Initialize builds and configures it, so that
 * call must come first. Before it, every logging method lands in its catch and the Focus and
 * AppName setters throw. The overloads differ only in which of level, function name and job ID
 * they pass, and a missing job ID is sent as 0.
 */
using System;
using System.Diagnostics;

namespace Pelvevel.InfoMgmt
{
    public class EventRecorder
    {
        /// <summary>
        /// Public, and replaced by every call to the three-argument Initialize; callers may also
        /// set it directly.
        /// </summary>
        public ManagedLogging.ManagedLogger logger;
        /// <summary>
        /// Once true, later logging failures are swallowed without any report; nothing in this
        /// class resets it.
        /// </summary>
        public bool m_EventLogged;

        /// <summary>
        /// Leaves logger null, because the parameterless Initialize does nothing.
        /// </summary>
        public EventRecorder()
        {
            Initialize();
        }

        public void Initialize()
        {
        }

        public string Focus
        {
            set
            {
                logger.Focus = value;
            }
        }

        public string AppName
        {
            set
            {
                logger.LoggerApplicationName = value;
            }
        }

        /// <summary>
        /// Creates a fresh logger, sets Focus and the application name on it, then calls its
        /// Initialize with the application name, and last sets the shared access mode.
        /// </summary>
        public void Initialize(string focus, string application, bool isShared)
        {
            logger = new ManagedLogging.ManagedLogger();
            logger.Focus = focus;
            logger.LoggerApplicationName = application;
            logger.Initialize(application);
            logger.setAccessMethodShared(isShared);
        }

        public void debug(string umessage, params object[] argList)
        {
            try
            {
                logger.Log(umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        public void DebugJob(string function, ulong jobID, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(function, jobID, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        public void DebugJob(int DebugLvl, string function, ulong jobID, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(DebugLvl, function, jobID, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        /// <summary>
        /// Same as the first DebugJob overload, with the job ID fixed at 0.
        /// </summary>
        public void Debug(string function, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(function, 0UL, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        /// <summary>
        /// The level is the second parameter here but is passed first to LogFunction.
        /// </summary>
        public void DebugLvl(string function, int DebugLvl, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(DebugLvl, function, 0UL, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        public void DebugLvl(string function, int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(DebugLvl, function, JobId, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        public void debugLvl(int DebugLvl, string umessage, params object[] argList)
        {
            try
            {
                logger.Log(DebugLvl, 0UL, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        public void debugLvl(int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            try
            {
                logger.Log(DebugLvl, JobId, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        /// <summary>
        /// Logs through LogFunction with the level fixed at 1 and job ID 0, whereas error below
        /// goes through Log without a level.
        /// </summary>
        public void Error(string function, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(1, function, 0UL, umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        /// <summary>
        /// Makes exactly the same call as debug, so the two behave alike.
        /// </summary>
        public void error(string umessage, params object[] argList)
        {
            try
            {
                logger.Log(umessage, argList);
            }
            catch (Exception ex)
            {
                logEventViewer(ex);
            }
        }

        /// <summary>
        /// Not wrapped in try/catch, so before Initialize it throws NullReferenceException to the
        /// caller.
        /// </summary>
        public int GetLogLevel()
        {
            return logger.GetLogLevel;
        }

        private void logEventViewer(Exception ex)
        {
            //report only the first logging failure
            if (!m_EventLogged)
            {
                // Writing to the "SearchVault" source can throw if that source is not registered,
                // and this call does not catch it. Without a Windows Event Log the report goes to
                // standard error, where the logger writes.
                string report = string.Format("Exception thrown : [{0}], Stack Trace: [{1}]", Process.GetCurrentProcess().ProcessName, ex.StackTrace);
                if (OperatingSystem.IsWindows())
                    EventLog.WriteEntry("SearchVault", report, EventLogEntryType.Warning);
                else
                    Console.Error.WriteLine(report);
                m_EventLogged = true;
            }
        }
    }
}
