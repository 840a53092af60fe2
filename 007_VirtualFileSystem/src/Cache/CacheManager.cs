using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VirtualFileSystem.Cache
{
    /// <summary>
    /// Methods for storing and retrieving objects from the cache.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    internal class CacheManager<TKey, TValue>
        where TValue : class
    {
        private readonly int maxItemsBeforeScavenge;
        private readonly int itemsToScavenge;
        private readonly Dictionary<TKey, CacheReference> cache = new Dictionary<TKey, CacheReference>();

        /// <summary>
        /// Scavenging starts only after Count exceeds maxItemsBeforeScavenge, and each pass makes
        /// at most itemsToScavenge minus one held items collectable.
        /// </summary>
        public CacheManager(int maxItemsBeforeScavenge, int itemsToScavenge)
        {
            this.maxItemsBeforeScavenge = maxItemsBeforeScavenge;
            this.itemsToScavenge = itemsToScavenge;
        }

        public int Count
        {
            get { return cache.Count; }
        }

        private void Scavenge()
        {
            //do we need to scavenge the cache?
            if (cache.Count <= maxItemsBeforeScavenge)
                return;

            Trace.WriteLine(string.Format("Scavenging is starting.  There are {0} items in the list.", cache.Count));

            List<KeyValuePair<TKey, CacheReference>> itemsToRemove = new List<KeyValuePair<TKey, CacheReference>>();

            //make a copy of the cache
            List<KeyValuePair<TKey, CacheReference>> copyOfCache = new List<KeyValuePair<TKey, CacheReference>>(cache);

            //sort it so the least recently accessed items appear at the top of the list
            copyOfCache.Sort(delegate(KeyValuePair<TKey, CacheReference> x, KeyValuePair<TKey, CacheReference> y)
            {
                // Oldest LastAccess sorts first, so the least recently used held entries are made
                // collectable first.
                return x.Value.LastAccess.CompareTo(y.Value.LastAccess);
            });

            // Starting at 1 means itemsToScavenge 100 converts at most 99 entries.
            int numberOfStrongReferencesIChanged = 1;

            //go through the list
            foreach (KeyValuePair<TKey, CacheReference> item in copyOfCache)
            {
                //add the dead items to the list of items to remove.
                if (!item.Value.IsAlive)
                {
                    itemsToRemove.Add(item);
                }
                //other items that allow garbage collection will also be removed.
                else if (item.Value.AllowCollection)
                {
                    itemsToRemove.Add(item);
                }
                //strongly held items are made collectable until "itemsToScavenge" is reached.
                else if (numberOfStrongReferencesIChanged < itemsToScavenge)
                {
                    item.Value.AllowCollection = true;
                    itemsToRemove.Add(item);
                    numberOfStrongReferencesIChanged++;
                }
            }

            //collect the items that are no longer referenced.
            GC.Collect();

            //remove the offending items
            foreach (KeyValuePair<TKey, CacheReference> item  in itemsToRemove)
            {
                // Items still referenced elsewhere survive the collection and stay in the cache.
                if (!item.Value.IsAlive)
                {
                    cache.Remove(item.Key);//remove dead items.
                }
            }

            Trace.WriteLine(string.Format("Scavenging is Complete.  There are {0} items in the list.", cache.Count));
        }
        
        public void Flush()
        {
            cache.Clear();
        }

        public void Remove(TKey id)
        {
            CacheReference item;
            if (cache.TryGetValue(id, out item))
            {
                // Turning a held target weak before dropping the entry stops this cache from
                // keeping it alive.
                if (item.IsAlive)
                {
                    item.AllowCollection = true;
                }
                cache.Remove(id);
            }
        }

        public void Add(TKey id, TValue tocache)
        {
            // Scavenges before inserting, so Count may be one above the limit right after Add.
            Scavenge();
            cache[id] = new CacheReference<TValue>(tocache);
        }

        public TValue Get(TKey id)
        {
            CacheReference reference = null;
            if (cache.TryGetValue(id, out reference))
            {
                if (reference.IsAlive)
                {
                    return ((CacheReference<TValue>)reference).Target;
                }
                // Dead entries are dropped when read, so stale keys do not pile up between
                // scavenges.
                cache.Remove(id);
                return null;
            }
            return null;
        }
    }
}
