/*
 * Configures DlnaData subclasses for the TV and video tasks and exposes shared instances of them.
 * Constructors set the task, search and view types and whether semantic and data-list content
 * share a source. Refresh marks media containers for reload, and a manual refresh also marks data
 * dirty.
 */
using CoreLib;

namespace CoreLib
{
    #region video taskType
    public class DlnaTV : DlnaData
    {
        public DlnaTV()
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;  
            TaskType = MediaLibraryDef.eTaskType.TYPE_TV;
        }

        public static DlnaTV TheOnly
        {
            get { return _theOneandOnly; }
        }

        public static DlnaTV Search
        {
            get { return _search; }
        }

        /// <summary>
        /// These are two separate instances built at type initialization, so state set through
        /// TheOnly is not seen through Search.
        /// </summary>
        private static readonly DlnaTV _theOneandOnly = new DlnaTV();
        private static readonly DlnaTV _search = new DlnaTV();
    }
    #endregion video taskType

    #region video viewType

    /// <summary>
    /// viewType is tag albume means show video album with multilayer
    /// </summary>
    public class DlnaVideoTagAlbum : DlnaVideo
    {

        private static DlnaVideoTagAlbum tag;
        /// <summary>
        /// The instance is created on first read and then reused. DlnaVideo's constructor runs
        /// first, so the video task and search types are set before the album view type.
        /// </summary>
        public static DlnaVideoTagAlbum Tag
        {
            get
            {
                if (tag == null)
                    tag = new DlnaVideoTagAlbum();
                return tag;
            }
        }
        public DlnaVideoTagAlbum()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_VIDEO_ALBUM_VIEW;
        }

        /// <summary>
        /// base.Refresh(false) flags the containers without setting bIsDirty. A manual request
        /// marks the video cache list dirty instead.
        /// </summary>
        public override void Refresh(bool bManually = false)
        {
            base.Refresh(false);
            if (bManually)
                DlnaVideoCacheList.TheOnly.SetDatacacheIsDirty();
        }
    }

    #endregion video viewType

    public class DlnaVideo : DlnaData
    {
        private static readonly DlnaVideo _theOneandOnly = new DlnaVideo();

        public DlnaVideo()
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = false;
            TaskType = MediaLibraryDef.eTaskType.TYPE_VIDEO;
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_VIDEO;
        }

        public static DlnaVideo TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        public override void Refresh(bool bManually = false)
        {
            // Flags the container of this task's TYPE_NO-view service as well as this instance's
            // own container.
            DlnaSingleFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_NO).MediaDataContainer.IsRefresh = true;
            MediaDataContainer.IsRefresh = true;
            if (bManually)
                bIsDirty = true;
        }
    }
}
