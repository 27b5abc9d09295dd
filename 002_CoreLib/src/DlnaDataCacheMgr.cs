/*
 * Maps a task type to the single cache list for that kind of media. Any other type gets null, so
 * callers must check the result before using it.
 */
namespace CoreLib
{
    public class DlnaDataCacheMgr
    {
        /// <summary>
        /// Each call returns the same shared instance for a given type, so changes made through one
        /// caller are seen by every other caller.
        /// </summary>
        public static DlnaDataCacheList GetDataCacheList(MediaLibraryDef.eTaskType eTy)
        {
            DlnaDataCacheList CacheList = null;
            switch (eTy)
            {
                case MediaLibraryDef.eTaskType.TYPE_MUSIC:
                    CacheList = DlnaMusicCacheList.TheOnly;
                    break;
                case MediaLibraryDef.eTaskType.TYPE_Contacts:
                    CacheList = DlnaContactCacheList.TheOnly;
                    break;
                case MediaLibraryDef.eTaskType.TYPE_VIDEO:
                    CacheList = DlnaVideoCacheList.TheOnly;
                    break;
                case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                    CacheList = DlnaPhotoCacheList.TheOnly;
                    break;
                default:
                    break;
            }

            return CacheList;
        }
    }
}
