using System;
using System.Reflection;
using System.Timers;
using Pelvevel.Utils;
using Xunit;

namespace SolrIRPlugin.Tests.PelvevelHelpers
{
    /// <summary>
    /// The process-wide object store drops entries left untouched for 20 minutes when its timer fires.
    /// </summary>
    public class ObjectMapTests
    {
        [Fact]
        public void EntriesUntouchedForTwentyMinutesGoAtTheNextTick()
        {
            ObjectMap map = ObjectMap.Instance();
            map.InsertItem("pelvevel-session", "first");
            map.InsertItem("pelvevel-query", new Container("second"));
            map.InsertItem("", "ignored");

            Tick(map, DateTime.Now.AddMinutes(19));
            Assert.Equal("first", map.GetItem("pelvevel-session"));
            Assert.Equal("second", map.GetItem("pelvevel-query"));

            Tick(map, DateTime.Now.AddMinutes(20));
            Assert.Null(map.GetItem("pelvevel-session"));
            Assert.Null(map.GetItem("pelvevel-query"));
        }

        /// <summary>
        /// What the map's 20-minute timer does when it fires at signalTime.
        /// </summary>
        private static void Tick(ObjectMap map, DateTime signalTime)
        {
            typeof(ObjectMap).GetMethod("ClearExpiredDictionaryItems", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(map, new object[] { null, new ElapsedEventArgs(signalTime) });
        }
    }
}
