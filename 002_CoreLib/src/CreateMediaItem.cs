/*
 * Builds a MediaCommonInformation for a local file by choosing the matching Photo2UI, Music2UI,
 * Video2UI or Doc2UI builder from the file's media kind. The path overload resolves the file and
 * its kind, then hands both to the StorageFile overload, which does the dispatch.
 * CreateLoalMediaItem dispatches on a task type instead, and turns any failure into a null result.
 */
using System;
using System.Threading.Tasks;
using CoreLib.Common;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using Windows.Storage.Search;
using Windows.ApplicationModel.Core;
namespace CoreLib
{
    public class CreateMediaItem
    {
       
       
        /// <summary>
        /// The item built here only carries the detected ItemType into the StorageFile overload,
        /// which creates and returns its own object. A failing GetFileFromPathAsync is not caught
        /// and surfaces to the caller.
        /// </summary>
        public async static Task<MediaCommonInformation> CreatLocaleMediaItem(String path,bool bGetAsyncInfo=true)
        {
            MediaCommonInformation  item = new MediaCommonInformation();
            StorageFile fileItem = await StorageFile.GetFileFromPathAsync(path);
            item.ItemType = MediaUtils.GetmediaFileType(fileItem);
            item = await CreatLocaleMediaItem(fileItem, item.ItemType,bGetAsyncInfo);
            return item;
        }

        /// <summary>
        /// Returns null for any task type other than image, music or video, and also when a builder
        /// throws, because the empty catch swallows the exception. Callers must check for null.
        /// </summary>
        public async static Task<MediaCommonInformation> CreateLoalMediaItem(StorageFile fileItem,MediaLibraryDef.eTaskType TaskType,bool bCameraRollData=false, bool bGetAsyncInfo = true)
        {
            MediaCommonInformation item = null;
            try
            {
                MediaLibraryDef.eTaskType tt = TaskType;
                switch (tt)
                {

                    case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                        // bCameraRollData is passed through only to the photo builder; the music
                        // and video builders take no such flag.
                        item = await Photo2UI.SetPhotoItem(fileItem, true, bCameraRollData, bGetAsyncInfo);
                        break;
                    case MediaLibraryDef.eTaskType.TYPE_MUSIC:
                        item = await Music2UI.SetSongItem(fileItem, true, bGetAsyncInfo);
                        break;
                    case MediaLibraryDef.eTaskType.TYPE_VIDEO:
                        item = await Video2UI.SetVideoItem(fileItem, true, bGetAsyncInfo);
                        break;
                    default:
                        item = null;
                        break;
                }
            }
            catch
            {
            }
            return item;
        }

        public async static Task<MediaCommonInformation> CreatLocaleMediaItem(StorageFile fileItem, MediaCommonInformation.eItemType itemType = MediaCommonInformation.eItemType.Unknown_type, bool bGetAsyncInfo = true)
        {
            MediaCommonInformation item = new MediaCommonInformation();
            // Unknown_type is the default, so detection runs unless the caller already knows the
            // kind.
            if (itemType == MediaCommonInformation.eItemType.Unknown_type)
            {
                item.ItemType = MediaUtils.GetmediaFileType(fileItem);
            }
            else
            {
                item.ItemType = itemType;
            }
            // There is no default case. A kind outside these four, including one still unknown
            // after detection, returns the fresh placeholder item with only ItemType set, not
            // null.
            switch (item.ItemType)
            {
                case MediaCommonInformation.eItemType.Video_type:
                    item = await Video2UI.SetVideoItem(fileItem, true, true);
                    break;
                case MediaCommonInformation.eItemType.Music_type:
                    item = await Music2UI.SetSongItem(fileItem, true, true);
                    break;
                case MediaCommonInformation.eItemType.Image_type:
                    item = await Photo2UI.SetPhotoItem(fileItem, true, false, bGetAsyncInfo);
                    break;
                case MediaCommonInformation.eItemType.Doc_type:
                    item = await Doc2UI.SetSpecificItem(fileItem, true, false);
                    break;

            }
            return item;
        }


    }
}
