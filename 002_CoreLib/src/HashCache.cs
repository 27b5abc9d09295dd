/*
 * A dictionary from object to object, shared between threads and guarded by a reader-writer lock:
 * lookups take the read lock and changes take the write lock. The lock allows recursion, so a
 * thread that holds it can enter it again. CachePublic hands out the underlying dictionary itself,
 * without taking the lock.
 */
using System.Collections.Generic;
using System.Threading;

namespace CoreLib
{
    public sealed class HashCache
    {
        private System.Collections.Generic.IDictionary<object, object> Cache;
        private ReaderWriterLockSlim Lock;
        public System.Collections.Generic.IDictionary<object, object> CachePublic { get { return Cache; } }
        /// <summary>
        /// size sets the dictionary's initial capacity, not a limit; more entries can still be
        /// added.
        /// </summary>
        public HashCache(int size)
        {
            Init(new Dictionary<object, object>(size));
        }

        public HashCache()
        {
            Init(new Dictionary<object, object>());
        }

        private void Init(Dictionary<object, object> cache)
        {
            Cache = cache;
            Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        public void Clear()
        {
            try
            {
                Lock.EnterWriteLock();
                Cache.Clear();
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Missing keys are ignored, since Dictionary.Remove just returns false for them.
        /// </summary>
        public void Remove(object[] keys)
        {
            try
            {
                Lock.EnterWriteLock();
                for (int nIndex = 0; nIndex < keys.Length; ++nIndex)
                {
                    Cache.Remove(keys[nIndex]);
                }
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value.
        /// </summary>
        public object GetCache(object key)
        {
            object obj = null;

            try
            {
                Lock.EnterReadLock();

                if (Cache.ContainsKey(key))
                {
                    obj = Cache[key];
                }
            }
            finally
            {
                Lock.ExitReadLock();
            }

            return obj;
        }

        public int GetCacheCount()
        {
            return Cache.Count;
        }
        /// <summary>
        /// Get-or-add: returns the existing value when it is not null, and otherwise stores obj and
        /// returns it. For example, with key 1 mapped to "x", CacheThis(1, "y") returns "x"; with
        /// key 1 absent or mapped to null, it stores "y" and returns "y".
        /// </summary>
        public object CacheThis(object key, object obj)
        {
            object v = null;

            try
            {
                Lock.EnterReadLock();
                if (Cache.ContainsKey(key))
                {
                    v = Cache[key];
                }
            }
            finally
            {
                Lock.ExitReadLock();
            }

            if (v == null)
            {
                try
                {
                    Lock.EnterWriteLock();
                    Cache[key] = obj;
                }
                finally
                {
                    Lock.ExitWriteLock();
                }

                v = obj;
            }

            return v;
        }

    }
}
