/*
 * Drives EventRecorder with console error output redirected into a string, comparing a recorder
 * that was never initialized with one that was.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Pelvevel.InfoMgmt;
using Pelvevel.InfoRetrieval;
using Xunit;

namespace SolrIRPlugin.Tests.PelvevelHelpers
{
    /// <summary>
    /// The event recorder where there is no Windows Event Log.
    /// </summary>
    public class LoggingAndRegistryTests
    {
        [Fact]
        public void RecorderWritesOnceStartedAndALoggingFailureNeverReachesTheCaller()
        {
            EventRecorder unstarted = new EventRecorder();
            EventRecorder started = new EventRecorder();
            started.Initialize("Search", "PelvevelTests", true);
            string written = CaptureError(() =>
            {
                unstarted.Error("Caller::Run", "first {0}", 1);
                unstarted.debugLvl(DebugLvls.lvlDebug, 7UL, "second");
                unstarted.DebugJob("Caller::Run", 7UL, "third");
                started.Error("Caller::Run", "disk {0} full", "C");
                started.debugLvl(DebugLvls.lvlDebug, "not at this level");
            });
            // None of the three calls on the uninitialized recorder escapes the lambda, and
            // together they leave exactly one "Exception thrown" line.
            Assert.Single(Regex.Matches(written, "Exception thrown"));
            // The formatted arguments are filled into the message after the caller name.
            Assert.Contains("PelvevelTests Search 0 [1] Caller::Run disk C full", written);
            Assert.DoesNotContain("not at this level", written);
        }

        /// <summary>
        /// The original error stream is restored in finally, even when the action throws.
        /// </summary>
        private static string CaptureError(Action action)
        {
            StringWriter error = new StringWriter();
            TextWriter original = Console.Error;
            Console.SetError(error);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(original);
            }
            return error.ToString();
        }
    }
}
