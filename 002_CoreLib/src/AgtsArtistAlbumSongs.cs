/*
 * Serves as the shared artist-songs view object for music. The Tag property hands out one
 * instance, made on first read, whose view type is set in the constructor; a media-file request on
 * it goes straight to the group-children load it inherits.
 */
using System;
using System.Threading.Tasks;


namespace CoreLib
{
    public class AgtsArtistAlbumSongs : DlnaMusic
    {
        private static AgtsArtistAlbumSongs tag;
        public static AgtsArtistAlbumSongs Tag
        {
            get
            {
               if (tag == null)
               {
                   tag = new AgtsArtistAlbumSongs();
               }
               return tag;
            }
        }

        public AgtsArtistAlbumSongs()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW;
        }

        #region Media files function.

        /// <summary>
        /// Both arguments are passed on unchanged, and the awaited result is returned as is.
        /// </summary>
        public async override Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            bool ret = await GetGroupChildren(mediaItemInfo, subDateImageList);
            return ret;
        }
        #endregion
    }
}
