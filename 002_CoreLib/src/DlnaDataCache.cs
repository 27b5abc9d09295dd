
/*
 * Pairs one parent id with its own HashCache and a dirty flag. ClearDataCache empties the cache
 * and resets the flag together, so a cleared cache is never left marked dirty.
 */
namespace CoreLib
{
    public class DlnaDataCache
    {
        private bool _isDirty;
        private HashCache _Cache = new HashCache();

        public DlnaDataCache(string _Id)
        {
            strParentId = _Id;

        }

        public string strParentId { get; set; }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }

        public HashCache Cache
        {
            get
            {
                return _Cache;
            }

        }
        public int CacheCn
        {
            get
            {
                return _Cache.GetCacheCount();

            }
        }

        /// <summary>
        /// This is the only reset path that also clears IsDirty; emptying Cache directly leaves the
        /// flag as it was.
        /// </summary>
        public void ClearDataCache()
        {
            _Cache.Clear();
            _isDirty = false;
        }

    }
}
