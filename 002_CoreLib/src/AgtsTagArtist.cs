/*
 * Builds the music view grouped by artist. Tag gives one shared instance, and GroupMediaFiles
 * clears its container and can first load all tracks through the all-media music service. It then
 * groups that service's items by artist into the cleared container.
 */
using System;
using System.Threading.Tasks;

namespace CoreLib
{
    public class AgtsTagArtist : AgtsMusic
    {
        private static AgtsTagArtist tag;
        public static AgtsTagArtist Tag
        {
            get
            {
              if (tag == null)
              {
                  tag = new AgtsTagArtist();
              }
              return tag;
            }
        }

        public AgtsTagArtist()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW;
        }

        #region Media files function.
        /// <summary>
        /// The container is emptied before the load, so a load that throws leaves it empty rather
        /// than holding old groups. The result is always true, and with FirstGetAllData false the
        /// music service's current items are reused.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            mediaDataContainer.Clear();

            if(FirstGetAllData)
                await DlnaAggregatesFactory.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles(null, 0);

            DataContainer pMediaDataContainer = GetMediaDataContainer();
            CoreLib.GroupData.GroupsByArtist(DlnaAggregatesFactory.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer, pMediaDataContainer);
            return true;
        }
        #endregion

    }
}
