/*
 * One cache-list subclass for each media task type (contacts, music, photos and video), each with
 * an eagerly built static instance under TheOnly that DlnaDataCacheMgr hands out. Each constructor
 * sets TaskType, which the base class leaves unset. The instances are separate, so marking the
 * photo caches dirty leaves the music, video and contact caches as they were.
 */
namespace CoreLib
{
    public class DlnaContactCacheList : DlnaDataCacheList
    {
        private static readonly DlnaContactCacheList _theOneandOnly = new DlnaContactCacheList();

        public static DlnaContactCacheList TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        /// <summary>
        /// The constructor is public, so instances other than TheOnly can be made; they do not
        /// share TheOnly's caches.
        /// </summary>
        public DlnaContactCacheList()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_Contacts;
        }

    }

    public class DlnaMusicCacheList : DlnaDataCacheList
    {
        private static readonly DlnaMusicCacheList _theOneandOnly = new DlnaMusicCacheList();

        public static DlnaMusicCacheList TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        public DlnaMusicCacheList()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_MUSIC;
        }

    }

    public class DlnaPhotoCacheList : DlnaDataCacheList
    {
        private static readonly DlnaPhotoCacheList _theOneandOnly = new DlnaPhotoCacheList();

        public static DlnaPhotoCacheList TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        public DlnaPhotoCacheList()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
        }

    }

    public class DlnaVideoCacheList : DlnaDataCacheList
    {
        private static readonly DlnaVideoCacheList _theOneandOnly = new DlnaVideoCacheList();

        public static DlnaVideoCacheList TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        public DlnaVideoCacheList()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_VIDEO;
        }

    }
}
