/*
 * Process-wide cache of objects keyed by non-empty strings, reached only through the Instance
 * singleton. Each object sits in a Container whose last-used time is refreshed on insert and on
 * every GetItem. A timer started with the singleton removes, every 20 minutes, entries not used
 * for 20 minutes or more. Every read and write of the dictionary happens under lock(map),
 * including in the timer callback, which runs on a thread-pool thread.
 */
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace Pelvevel.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Timers;
    public class ObjectMap
    {
        private Dictionary<string, Container> map;
        private System.Timers.Timer objectTimeoutNotifier;

        //singleton
        private static ObjectMap _instance_;
        private static object _instance_lock_ = new object();
        /// <summary>
        /// Double-checked locking creates the single instance on the first call, and that first
        /// call also starts the expiry timer.
        /// </summary>
        public static ObjectMap Instance()
        {
            if (_instance_ == null)
            {
                lock (_instance_lock_)
                {
                    if (_instance_ == null)
                    {
                        _instance_ = new ObjectMap();
                    }
                }
            }
            return _instance_;
        }

        private ObjectMap()
        {
            map = new Dictionary<string, Container>();

            //initialize the timer;
            objectTimeoutNotifier = new System.Timers.Timer(20 * 60 * 1000); //20 minutes
            objectTimeoutNotifier.AutoReset = true;
            objectTimeoutNotifier.Elapsed += new ElapsedEventHandler(ClearExpiredDictionaryItems);
            objectTimeoutNotifier.Enabled = true;
            objectTimeoutNotifier.Start();
        }

        /// <summary>
        /// The object may be null; it is still stored inside a non-null Container.
        /// </summary>
        public void InsertItem(string key, Object obj)
        {
            if (String.IsNullOrEmpty(key))
            {
                return;
            }
            Container cont = new Container(obj);
            InsertItem(key, cont);
        }

        /// <summary>
        /// An existing entry under the same key is replaced.
        /// </summary>
        public void InsertItem(string key, Container paramContobj)
        {
            if (String.IsNullOrEmpty(key) || (paramContobj == null))
            {
                return; //don't allow null object to be added to the cache.
            }
            lock (map)
            {
                paramContobj.LastUsedTimeStamp = DateTime.Now;
                map[key] = paramContobj;
            }
        }

        public void RemoveItem(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return;
            }
            lock (map)
            {
                if (map != null && map.ContainsKey(key))
                {
                    map.Remove(key);
                }
            }
        }


        /// <summary>
        /// attempts to return object from cache given the key.
        /// if not found returns null.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Object GetItem(string key)
        {
            Object cachedObject = null;
            if (String.IsNullOrEmpty(key))
            {
                return cachedObject;
            }
            lock (map)
            {
                if (map.ContainsKey(key))
                {
                    Container cont = map[key];
                    if (cont != null)
                    {
                        cont.LastUsedTimeStamp = DateTime.Now;
                        map[key] = cont;
                        cachedObject = cont.Data;
                    }
                }
            }
            return cachedObject;
        }

        private void ClearExpiredDictionaryItems(object sender, ElapsedEventArgs e)
        {
            DateTime signalTime = e.SignalTime;
            List<string> keysToRemove = new List<string>();
            lock (map)
            {
                // Keys are gathered first because a Dictionary cannot be changed while it is being
                // enumerated.
                foreach (KeyValuePair<string, Container> entry in map)
                {
                    TimeSpan ts = signalTime - entry.Value.LastUsedTimeStamp;
                    if ((ts.TotalMilliseconds) >= (20 * 60 * 1000))
                    {
                        keysToRemove.Add(entry.Key);
                    }
                }
            }
            //now take a lock and remove.
            //not to hold the lock for longer time
            foreach (string k in keysToRemove)
            {
                // Removing a key that is already gone is harmless, since Remove then returns
                // false.
                lock (map)
                {
                    map.Remove(k);
                }
            }
        }

        public System.Collections.Generic.ICollection<string> GetItems()
        {
            if (map == null || map.Count < 1)
            {
                return null;
            }
            // This returns a copy of the keys taken under the lock. An empty map gives null.
            lock (map)
            {
                return new List<string>(map.Keys);
            }
        }
    }


    /// <summary>
    /// Container class to hold data, prevents direct casting of user 
    /// inserted objects.
    /// </summary>
    public class Container
    {
        public Container(object obj)
        {
            // Data may be null, and GetItem then returns null just as it does for a missing key.
            Data = obj;
            LastUsedTimeStamp = DateTime.UtcNow;
            //go with UTC to avoid problems with DST
        }

        /// <summary>
        /// Wraps a fresh empty object, so Data starts non-null with this constructor.
        /// </summary>
        public Container()
            : this(new object())
        {
        }

        public Object Data
        {
            set;
            get;
        }

        /// <summary>
        /// Internal, so code outside this assembly cannot change when an entry expires.
        /// </summary>
        internal DateTime LastUsedTimeStamp
        {
            set;
            get;
        }
    }
}
