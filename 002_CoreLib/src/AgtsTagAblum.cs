/*
 * Builds the music album view by grouping the flat music aggregate's songs by album into this
 * instance's container, which is created on first use of Tag.
 */
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Threading.Tasks;

namespace CoreLib
{
    public class AgtsTagAblum : AgtsMusic
    {
        private static AgtsTagAblum tag;
        public static AgtsTagAblum Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new AgtsTagAblum();
                }
                return tag;
            }
        }
        public AgtsTagAblum() : base()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_MUSIC;
            ViewType = MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW;
        }

        /// <summary>
        /// With FirstGetAllData true, the flat music list is loaded first through its
        /// GetMediaFiles. With false, as after a completed load, grouping uses the flat list as it
        /// stands. This instance's container is emptied first and the result is true in every case.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            mediaDataContainer.Clear();
            if (FirstGetAllData)
            {
                IMediaDataMgr dlnaContainerData = DlnaAggregatesFactory.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW);
                await dlnaContainerData.GetMediaFiles(null, 0);
            }

            DataContainer groupContainer = GetMediaDataContainer();
            GroupData.GroupsByAlbum(DlnaAggregatesFactory.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer, groupContainer);
            return true;
        }
    }
}
