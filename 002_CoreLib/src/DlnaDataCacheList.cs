/*
 * Holds one album cache plus a list of caches keyed by parent id for a single task type, and
 * applies dirty-marking or clearing across all of them. Subclasses set TaskType and expose single
 * instances. AddDataCache must run for an id before GetCacheInstance can find it.
 */
using System;
using System.Collections.Generic;


namespace CoreLib
{
    public class DlnaDataCacheList
    {
        public MediaLibraryDef.eTaskType TaskType { get; set; }

        private List<DlnaDataCache> _CacheList = new List<DlnaDataCache>();
        /// <summary>
        /// Kept outside _CacheList, so GetCacheInstance never returns it, even when asked for an
        /// empty id.
        /// </summary>
        private DlnaDataCache _albumCache = new DlnaDataCache(System.String.Empty);

        protected DlnaDataCacheList()
        {
           
        }
        public DlnaDataCache AlbumCache
        {
            get
            {
                return _albumCache;
            }
        }
        public string UDNDev { get; set; }

        public List<DlnaDataCache> CacheList
        {
            get
            {
                return _CacheList;
            }
        }
        public void SetDatacacheIsDirty()
        {
            _albumCache.IsDirty = true;
            foreach (DlnaDataCache list in _CacheList)
            {
                list.IsDirty = true;
            }
        }

        public void OnlySetAlbumIsDirty()
        {
            _albumCache.IsDirty = true;
        }

        /// <summary>
        /// Searches the list in order and returns the first entry whose parent id matches, or null
        /// when none does.
        /// </summary>
        public DlnaDataCache GetCacheInstance(string strId)
        {
            foreach (DlnaDataCache cache in _CacheList)
            {
                if (cache.strParentId == strId)
                {
                    return cache;
                }
            }
            return null;
        }

        /// <summary>
        /// Empties the entries of every cache but leaves their IsDirty flags unchanged, unlike
        /// DlnaDataCache.ClearDataCache.
        /// </summary>
        public void SetCacheInstanceFalse()
        {
            _albumCache.Cache.Clear();
            foreach (DlnaDataCache list in _CacheList)
            {
                list.Cache.Clear();
            }
        }

        /// <summary>
        /// Adds at most one cache per id: calling this twice with "a" leaves a single entry.
        /// </summary>
        public void AddDataCache(string strId)
        {
            DlnaDataCache cache = GetCacheInstance(strId);
            if (cache == null)
            {
                cache = new DlnaDataCache(strId);
                _CacheList.Add(cache);
            }
        }
    }

}
