/*
 * Static helpers that read music metadata from storage files and sort files and sources into media
 * library categories. GetAlbum and GetTrackNumberByFile hand the asynchronous property request to
 * SyncUtils.RunSync and use its result directly, and values are returned as object.
 */
using System;
using System.Linq;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace CoreLib
{
    public class MediaUtils
    {
        public static Object GetAlbum(StorageFile file)
        {
            return SyncUtils.RunSync<MusicProperties>(file.Properties.GetMusicPropertiesAsync()).Album;       
        }

        /// <summary>
        /// A null properties object or a track number of 0 yields uint.MaxValue, so an item without
        /// a track number compares greater than any numbered one; the value comes back boxed as
        /// uint.
        /// </summary>
        public static Object GetTrackNumber(MusicProperties mp)
        {
            uint track = 0;
            if (null != mp)
            {
                uint trackDefault = mp.TrackNumber;
                track = mp.TrackNumber;
            }
            if (track == 0)
            {
                track = uint.MaxValue;
            }
            return track;
        }

        /// <summary>
        /// Applies the same rule as GetTrackNumber after reading the properties from the file.
        /// </summary>
        public static Object GetTrackNumberByFile(StorageFile file)
        {
            MusicProperties mp = SyncUtils.RunSync<MusicProperties>(file.Properties.GetMusicPropertiesAsync());
            uint track = 0;
            if (null != mp)
            {
                uint trackDefault = mp.TrackNumber;
                track = mp.TrackNumber;
            }
            if (track == 0)
            {
                track = uint.MaxValue;
            }
            return track;
        }
        /// <summary>
        /// Matches the lower-cased MIME type by prefix in the order video, audio, image, then looks
        /// the whole type up in Constant.SUPPORT_MIME_TYPE; "Audio/MPEG" becomes Music_type and
        /// anything unmatched stays Unknown_type.
        /// </summary>
        public static MediaCommonInformation.eItemType GetmediaFileType(StorageFile fileItem)
        {
            MediaCommonInformation.eItemType retType = MediaCommonInformation.eItemType.Image_type;
            string strContent;
            retType = MediaCommonInformation.eItemType.Unknown_type;
            fileItem.ContentType.ToLowerInvariant();
            strContent = fileItem.ContentType.ToLowerInvariant();
            if (strContent.StartsWith("video"))
            {
                retType = MediaCommonInformation.eItemType.Video_type;
            }
            else if (strContent.StartsWith("audio"))
            {
                retType = MediaCommonInformation.eItemType.Music_type;
            }
            else if (strContent.StartsWith("image"))
            {
                retType = MediaCommonInformation.eItemType.Image_type;
            }
            else if (Constant.SUPPORT_MIME_TYPE.Contains(strContent))
            {
                retType = MediaCommonInformation.eItemType.Doc_type;
            }
            return retType;
        }
        /// <summary>
        /// Both Dlna_Media and All_Media return true; every other source type returns false.
        /// </summary>
        public static bool IsDlnaSource(MediaLibraryDef.Source_Type sourceType)
        {
            return (sourceType == MediaLibraryDef.Source_Type.Dlna_Media||sourceType == MediaLibraryDef.Source_Type.All_Media);

        }
    }
}
