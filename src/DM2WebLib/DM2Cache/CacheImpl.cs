using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using DM2WebLib.Utils;

namespace DM2WebLib.DM2Cache
{
    /// <summary>
    /// In-process object cache. Entries are kept per entity (a name grouping entries) and key, and
    /// hold references: a cached object changed later is changed in the cache too. Get gives null
    /// for a missing entry. Entries added with an expiry leave the cache when they are not read
    /// for that time, and their callback is called then or when they are replaced.
    /// </summary>
    public static class CacheImpl
    {
        /// <summary>
        /// Entities the callers name by enum.
        /// </summary>
        public enum CacheEntity
        {
            QueryBuilderForDisplayExport,
            SearchResponseStream
        }

        /// <summary>
        /// Entity of Add(key, value) and Get(key).
        /// </summary>
        private const string DefaultEntity = "Default";

        /// <summary>
        /// Sliding expiry of the entries added with AddToCustomEntityWithExpiry.
        /// </summary>
        private static readonly TimeSpan EntryExpiry = TimeSpan.FromMinutes(10);

        /// <summary>
        /// How often expired entries are looked for.
        /// </summary>
        private static readonly TimeSpan SweepPeriod = TimeSpan.FromMinutes(1);

        private class CacheItem
        {
            public object Value;
            public CvCacheCallbackWrapper.CvCacheRemovedCallback Callback;
            /// <summary>Ticks (UTC) after which the entry expires; 0 for no expiry.</summary>
            public long ExpiresAtTicks;
        }

        private static readonly ConcurrentDictionary<(string entity, string key), CacheItem> items =
            new ConcurrentDictionary<(string entity, string key), CacheItem>();

        private static readonly Timer sweepTimer = new Timer(RemoveExpired, null, SweepPeriod, SweepPeriod);

        /// <summary>
        /// Adds or replaces the value under the key in the default entity.
        /// </summary>
        public static void Add(string key, object value)
        {
            Put(DefaultEntity, key, new CacheItem { Value = value });
        }

        /// <summary>
        /// Adds or replaces the value under the key in the given entity.
        /// </summary>
        public static void Add(string key, object value, CacheEntity entity)
        {
            Put(entity.ToString(), key, new CacheItem { Value = value });
        }

        /// <summary>
        /// The value under the key in the default entity, or null.
        /// </summary>
        public static object Get(string key)
        {
            return Get(key, DefaultEntity);
        }

        /// <summary>
        /// The value under the key in the named entity (a custom entity, or the name of a
        /// CacheEntity), or null. Reading renews the expiry of an expiring entry.
        /// </summary>
        public static object Get(string key, string entityKey)
        {
            CacheItem item;
            if (!items.TryGetValue((entityKey, key), out item))
            {
                return null;
            }
            if (item.ExpiresAtTicks != 0)
            {
                Interlocked.Exchange(ref item.ExpiresAtTicks, DateTime.UtcNow.Add(EntryExpiry).Ticks);
            }
            return item.Value;
        }

        /// <summary>
        /// Adds or replaces the value under the key in the named custom entity.
        /// </summary>
        public static void AddToCustomEntity(string key, object value, string entityKey)
        {
            Put(entityKey, key, new CacheItem { Value = value });
        }

        /// <summary>
        /// Adds or replaces the value under the key in the entity with a sliding expiry of ten
        /// minutes. The callback is called when the entry expires or is replaced.
        /// </summary>
        public static void AddToCustomEntityWithExpiry(string key, object value, CacheEntity entity, CvCacheCallbackWrapper.CvCacheRemovedCallback callback)
        {
            Put(entity.ToString(), key, new CacheItem
            {
                Value = value,
                Callback = callback,
                ExpiresAtTicks = DateTime.UtcNow.Add(EntryExpiry).Ticks
            });
        }

        private static void Put(string entity, string key, CacheItem item)
        {
            CacheItem old = null;
            items.AddOrUpdate((entity, key), item, (k, existing) =>
            {
                old = existing;
                return item;
            });
            if (old != null && !ReferenceEquals(old.Value, item.Value))
            {
                NotifyRemoved(key, old, CvCacheCallbackWrapper.CvCacheRemovedReason.Removed);
            }
        }

        private static void RemoveExpired(object state)
        {
            long now = DateTime.UtcNow.Ticks;
            foreach (KeyValuePair<(string entity, string key), CacheItem> entry in items)
            {
                long expiresAt = Interlocked.Read(ref entry.Value.ExpiresAtTicks);
                if (expiresAt != 0 && expiresAt <= now &&
                    items.TryRemove(new KeyValuePair<(string entity, string key), CacheItem>(entry.Key, entry.Value)))
                {
                    NotifyRemoved(entry.Key.key, entry.Value, CvCacheCallbackWrapper.CvCacheRemovedReason.Expired);
                }
            }
        }

        private static void NotifyRemoved(string key, CacheItem item, CvCacheCallbackWrapper.CvCacheRemovedReason reason)
        {
            if (item.Callback == null)
            {
                return;
            }
            try
            {
                item.Callback(key, item.Value, reason);
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("CacheImpl::NotifyRemoved", e);
            }
        }
    }
}
