/*
 * Turns DLNA media items from a device into the app's media models. CreateMediaItem picks a
 * builder from the task type and from whether the item is a container. It then attaches the source
 * DlnaEngine to the DlnaMediaItem wrapper that each builder stores in MediaStorageItem. File
 * builders share SetDlnaMediaInfo for common fields, add type-specific ones, and drop the item
 * when it returns null. Container builders fill folder or album entries, and album builds register
 * the container ID with the matching cache list.
 */
using System;
using System.Collections.Generic;
using Gallaria.DLNAWinRT;
using AppResouceLibrary;
using CoreLib.Common;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CoreLib
{
    public class Dlna2UI
    {
        /// <summary>
        /// Bit values of the item's file properties; SetDlnaMediaInfo tests the deletable bit.
        /// </summary>
        private enum mFileProperty
        {
            FPCanBeDeleted = 2,       //  0010
            FPCanBeUploaded = 4       //  0100
        };

        /// <summary>
        /// Returns null without changing item when the DLNA item does not match item.ItemType.
        /// Otherwise it fills the shared fields (storage wrapper, deletability, dates, name, title,
        /// path, size, thumbnail, extension, HashVal) and returns the item's resource. That
        /// resource can itself be null, and callers drop the item in both null cases.
        /// </summary>
        public static DlnaMediaResourceRT SetDlnaMediaInfo<T>(T item, IDlnaMediaItemRT dlnaitem, bool isFromFolder = false) where T : MediaCommonInformation
        {
            var dlnaItemBasicProperties = dlnaitem.GetMediaItemBasicProperties();
            if (!DlnaUtils.IsmatchItem(dlnaItemBasicProperties, item.ItemType))
            {
                return null;
            }

            DlnaMediaItem singleMediaItem = new DlnaMediaItem();
            singleMediaItem.DlnaStorageFolder = dlnaitem;
            item.MediaStorageItem = singleMediaItem;

            // Modulo 4 keeps the two low bits, so the result is at least 2 exactly when the
            // deletable bit is set. Properties 6 give 2 and are deletable, 5 give 1 and are not, 3
            // give 3 and are deletable.
            UInt64  nCanDelete = dlnaItemBasicProperties.pConnectFileProperties % 4;
           
            bool canbedelete = (nCanDelete >= (UInt64)mFileProperty.FPCanBeDeleted);
            item.CannotBeDelete = (!canbedelete);

            var dlnaItemProp = dlnaitem.GetMediaItemProperties();
            string ymd = "";
            // Besides returning the parsed date, StringDate2DateTime fills ymd through the ref
            // argument, and that string becomes DateYYMMDD.
            item.DateModified = Utils.StringDate2DateTime(dlnaItemProp.Date,ref ymd);
            item.DateYYMMDD = ymd;

            string title = dlnaItemBasicProperties.Title;
            int index = title.IndexOf("\n");
            if (index > 0)
            {
                title = title.Substring(0, index - 1);
            }

            item.Name = title;
            item.Title = title;
            item.IsFile = true;
            
            DlnaMediaResourceRT resourceProperties = dlnaitem.GetMediaItemResource();
            if (resourceProperties != null)
            {
                // Path and Size keep their earlier values when the item has no resource.
                item.Path = resourceProperties.URI;
                item.Size = (ulong)resourceProperties.Size;
            }
            
            if (!string.IsNullOrEmpty(dlnaItemProp.AlbumArtURL))
            {
                item.SetImage(Constant._baseUri, dlnaItemProp.AlbumArtURL, 0);
            }
            else
            {
                item.SetDefaultThumbnailImage();
            }
            // The extension comes from the MIME type when there is one. Otherwise it is the path
            // from its last dot, dot included, so a path ending in song.mp3 gives ".mp3". With
            // neither, ExtName is left unchanged.
            string mimeType = dlnaitem.GetMediaItemProtocolInfo().MimeType;
            if (!string.IsNullOrEmpty(mimeType))
            {
                item.ExtName = DlnaLibraryRT.MimeToExtension(mimeType);
            }
            else if (!string.IsNullOrEmpty(item.Path) && item.Path.LastIndexOf(".") >= 0)
            {
                item.ExtName = item.Path.Substring(item.Path.LastIndexOf("."));
            }
            
            if (!isFromFolder)
            {
                item.IsFile = true;
            }
            // Joins the DLNA object ID and the resource path with a colon, so ID 12 and path a.jpg
            // give "12:a.jpg".
            item.HashVal = dlnaitem.BasicProperties.ID + ":" + item.Path;

            return resourceProperties;
        }

        /// <summary>
        /// Image, music and video containers become album entries, and their non-container items
        /// become photo, song or video items. TV items always go through SetTVItem, TYPE_ALL gives
        /// a folder item and TYPE_DOC a document item. Any other task type, or a builder that
        /// rejects the item, yields null.
        /// </summary>
        public static async Task<MediaCommonInformation> CreateMediaItem(DlnaEngine dlnaDev, IDlnaMediaItemRT dlnaitem, MediaLibraryDef.eTaskType TaskType, bool isFromFolder = false)
        {
            MediaCommonInformation item = null;

            bool IsContainer = dlnaitem.GetMediaItemBasicProperties().isContainer;
            switch (TaskType)
            {
                case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                    if (IsContainer)
                    {
                        item = SetAlbumItem(dlnaDev, dlnaitem, TaskType);
                    }
                    else
                    {
                        item = SetPhotoItem(dlnaitem, isFromFolder);
                    }
                    break;
                case MediaLibraryDef.eTaskType.TYPE_MUSIC:

                    if (IsContainer)
                    {
                        item = SetAlbumItem(dlnaDev, dlnaitem, TaskType);
                    }
                    else
                    {
                        item = SetSongItem(dlnaitem, isFromFolder);
                    }
                    break;
                case MediaLibraryDef.eTaskType.TYPE_VIDEO:

                    if (IsContainer)
                    {
                        item = SetAlbumItem(dlnaDev, dlnaitem, TaskType);
                    }
                    else
                    {
                        item = SetVideoItem(dlnaitem, isFromFolder);
                    }
                    break;
                case MediaLibraryDef.eTaskType.TYPE_TV:
                    item = SetTVItem(dlnaitem, isFromFolder);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_ALL:
                    item = SetFolderItem(dlnaitem, true);
                    var baseProperty = dlnaitem.GetMediaItemBasicProperties();
                    // For TYPE_ALL the device is asked, asynchronously, for an upload URI for this
                    // item's ID, and the result is stored on its basic properties.
                    baseProperty.UploadUri = await dlnaDev.GetUploadUri(null,dlnaitem.GetMediaItemBasicProperties().ID);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_DOC:
                    item = SetDocItem(dlnaitem, true);
                    break;
                default:
                    item = null;
                    break;
            }

            // Every builder stores a DlnaMediaItem in MediaStorageItem, so this cast finds the
            // wrapper and links the item back to its device.
            if (item != null)
            {
                (item.MediaStorageItem as DlnaMediaItem).DlnaDev = dlnaDev;
            }

            return item;
        }

        //if ifolder is true, for sub folder maybe under All Photo, All Songs,default state is false
        public static MediaCommonInformation SetFolderItem(IDlnaMediaItemRT dlnaitem, bool isFromFolder = false)
        {
            // Builds a folder entry with the container's child count and the folder image. The IDs
            // "1", "2", "3" and "30" get localized names in place of the device title, and the
            // chosen name is then written back as the DLNA title.
            var dlnaItemBasicProperties = dlnaitem.GetMediaItemBasicProperties();
            MediaCommonInformation item = new MediaCommonInformation();
            DlnaMediaItem singleMediaItem = new DlnaMediaItem();
            singleMediaItem.DlnaStorageFolder = dlnaitem;
            item.MediaStorageItem = singleMediaItem;
            var dlnaItemProp = dlnaitem.GetMediaItemProperties();

            DlnaMediaResourceRT resourceProperties = dlnaitem.GetMediaItemResource();
            if (resourceProperties != null)
            {
                item.Path = resourceProperties.URI;
            }

            item.Name = dlnaItemBasicProperties.Title;
            item.IsFolder = true;
            item.FileCount = (int)dlnaItemBasicProperties.ChildCount;
            item.Image = Constant.FolderImg;
            item.DisplayUIType = BindableBase.eDisplayUIType.All_type; //share with other all.
            item.ItemType = MediaCommonInformation.eItemType.Folder_type;

            switch (dlnaItemBasicProperties.ID)
            {
                case "1":
                    item.Name = ResourceLib.GetString("AllSongs");
                    break;
                case "2":
                    item.Name = ResourceLib.GetString("AllVideos");
                    break;
                case "3":
                    item.Name = ResourceLib.GetString("AllPhotos");
                    break;
                case "30":
                    item.Name = ResourceLib.GetString("Documents");
                    break;
            }

            dlnaItemBasicProperties.Title = item.Name;

            return item;
        }

        //if ifolder is true, for sub folder maybe under All Photo, All Songs,default state is false
        public static MediaCommonInformation SetAlbumItem(DlnaEngine dlnaDev,IDlnaMediaItemRT dlnaitem, MediaLibraryDef.eTaskType TaskType, bool isFromFolder = false)
        {
            // TaskType must be video, music or image, the only values CreateMediaItem passes here;
            // for any other value item stays null and the wrapper assignment below throws. Each
            // branch also registers the container ID with its matching cache list. Name and Album
            // both take the container title.
            var dlnaItemBasicProperties = dlnaitem.GetMediaItemBasicProperties();
            MediaCommonInformation item = null;
            
            //for tablets and mobiles,load the recently album item and cache(memory and local file)
            if (TaskType == MediaLibraryDef.eTaskType.TYPE_VIDEO)
            {
                item = new VideoGroupInformation();
                item.DisplayUIType = BindableBase.eDisplayUIType.Video_type;
                item.ItemType = MediaCommonInformation.eItemType.Video_type;
                
                DlnaVideoCacheList.TheOnly.AddDataCache(dlnaitem.BasicProperties.ID);
            }
            else if (TaskType == MediaLibraryDef.eTaskType.TYPE_MUSIC)
            {
                item = new AudioGroupInformation();
                item.DisplayUIType = BindableBase.eDisplayUIType.Music_type;
                item.ItemType = MediaCommonInformation.eItemType.Music_type;

                DlnaMusicCacheList.TheOnly.AddDataCache(dlnaitem.BasicProperties.ID);
            }
            else if(TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
            {
                item = new ImageGroupInformation();
                item.DisplayUIType = BindableBase.eDisplayUIType.Photos_type;
                item.ItemType = MediaCommonInformation.eItemType.Image_type;

                DlnaPhotoCacheList.TheOnly.AddDataCache(dlnaitem.BasicProperties.ID);
            }
            
            DlnaMediaItem singleMediaItem = new DlnaMediaItem();
            singleMediaItem.DlnaStorageFolder = dlnaitem;
            item.MediaStorageItem = singleMediaItem;

            var dlnaItemProp = dlnaitem.GetMediaItemProperties();

            DlnaMediaResourceRT dlnaMedia = dlnaitem.GetMediaItemResource();
            if (dlnaMedia != null)
            {
                item.Path = dlnaMedia.URI;
            }

            item.Name = dlnaItemBasicProperties.Title;
            item.Album = dlnaItemBasicProperties.Title;
            item.IsFolder = true;
            item.FileCount = (int)dlnaItemBasicProperties.ChildCount;

            if (!string.IsNullOrEmpty(dlnaItemProp.AlbumArtURL))
            {
                item.SetImage(Constant._baseUri, dlnaItemProp.AlbumArtURL, 0);
            }
            else
            {
                item.SetDefaultThumbnailImage();
            }

            return item;
        }

        //if ifolder is true, for sub folder maybe under All Photo, All Songs,default state is false
        async private static Task SetAlbumThumbnail(DlnaEngine dlnaDev, MediaCommonInformation item, string strID)
        {
            // Browses the container with arguments 0 and 1 and the "+dc:title" sort, then uses the
            // first returned child's album art and, for music, its artist. When no image gets set,
            // the default thumbnail is used.
            IList<IDlnaMediaItemRT> firstChild = await dlnaDev.m_curDevbrowser.GetMediaItemsAsync(strID, 0, 1,null,"*", "+dc:title", false);
            
            if (firstChild.Count > 0)
            {
                string strIconPath = firstChild.ElementAt(0).GetMediaItemProperties().AlbumArtURL;
                if (strIconPath != null && strIconPath.Length > 0)
                {
                    item.SetImage(Constant._baseUri, strIconPath, 0);
                }

                if (item.ItemType == MediaCommonInformation.eItemType.Music_type)
                {
                    item.Artist = Utils.GetNoneNullString(firstChild.ElementAt(0).GetMediaItemProperties().Artist);
                }
            }

            if(null == item.Image)
            {
                item.SetDefaultThumbnailImage();
            }

            firstChild = null;
            GC.Collect();
        }

        /// <summary>
        /// Width and height come from the resource resolution. A null from SetDlnaMediaInfo means
        /// the item did not match or had no resource.
        /// </summary>
        public static ImageInformation SetPhotoItem(IDlnaMediaItemRT dlnaitem, bool isFromFolder = false)
        {
            ImageInformation item = new ImageInformation();

            var dlnaResProp = SetDlnaMediaInfo<ImageInformation>(item, dlnaitem, isFromFolder);
            if (dlnaResProp == null) 
            {
                item = null;
                return null;
            }
            item.Width = dlnaResProp.ResolutionX;
            item.Height = dlnaResProp.ResolutionY;

            //for cache memory,we don't need it now
            dlnaResProp = null;  
        
            return item;
        }

        public static AudioInformation SetSongItem(IDlnaMediaItemRT dlnaitem, bool isFromFolder = false)
        {
            AudioInformation item = new AudioInformation();
            try
            {
                var dlnaResProp = SetDlnaMediaInfo<AudioInformation>(item, dlnaitem, isFromFolder);
                if (dlnaResProp == null)
                {
                    item = null;
                    return null;
                }

                var dlnaItemProp = dlnaitem.GetMediaItemProperties();

                item.Artist = dlnaItemProp.Artist;
                item.Album = dlnaItemProp.Album;
                // Change Track Number's type from int to uint, so it can be set to maximum value,refactor code later.
                if (dlnaItemProp.OriginalTrackNumber < 0)
                {
                    // A negative track number becomes UInt32.MaxValue, the largest value, so it
                    // sorts after every real track number in ascending order.
                    item.TrackNumber = UInt32.MaxValue;
                }
                else
                {
                    item.TrackNumber = (uint)dlnaItemProp.OriginalTrackNumber;
                }
                // The resource duration is read as milliseconds and turned into whole seconds,
                // dropping the remainder: 215500 becomes 215 seconds.
                item.Duration = new TimeSpan(0, 0, (int)dlnaResProp.Duration / 1000);

                //for cache memory,we don't need it now
                dlnaResProp = null;
            }
            catch (Exception ex)
            {
                // An exception after SetDlnaMediaInfo is logged, and the partly filled item is
                // still returned.
                EventLogger.Log("Music2UI class SetSpecificItem function got an exception = " + ex.Message);
            }

            return item;
        }

        /// <summary>
        /// Builds a video item, then retags it as TV and replaces its thumbnail with one chosen
        /// from the item's genre. A rejected video yields null.
        /// </summary>
        public static VideoInformation SetTVItem(IDlnaMediaItemRT dlnaitem, bool isFromFolder = false)
        {
            VideoInformation item = null;
            item = SetVideoItem(dlnaitem, isFromFolder);
            if (item != null)
            {
                item.ItemType = MediaCommonInformation.eItemType.TV_type;
                item.SetImage(Constant._baseUri, Utils.GetTVThumbPath(dlnaitem.Properties.Genre), 1);
            }

            return item;
        }

        public static VideoInformation SetVideoItem(IDlnaMediaItemRT dlnaitem, bool isFromFolder = false)
        {
            VideoInformation item = new VideoInformation();
            try
            {
                var dlnaResProp = SetDlnaMediaInfo<VideoInformation>(item, dlnaitem, isFromFolder);
                if (dlnaResProp == null)
                {
                    item = null;
                    return null;
                }
                // Unlike songs, the millisecond duration is kept to the millisecond here. As with
                // songs, an exception is logged and the partly filled item is returned.
                item.Duration = new TimeSpan(0,0,0,0,(int)dlnaResProp.Duration);
                item.Width = dlnaResProp.ResolutionX;
                item.Height = dlnaResProp.ResolutionY;

                //for cache memory,we don't need it now
                dlnaResProp = null;

                return item;
            }
            catch (Exception ex)
            {
                EventLogger.Log("Video2UI class SetSpecificItem function got an exception = " + ex.Message);
            }

            return item;
        }

        /// <summary>
        /// Only the shared fields are filled. Returns null when the item does not match or has no
        /// resource.
        /// </summary>
        public static DOCInformation SetDocItem(IDlnaMediaItemRT dlnaitem, bool isFromFolder = false)
        {
            DOCInformation item = new DOCInformation();
            if (null == SetDlnaMediaInfo<DOCInformation>(item, dlnaitem, isFromFolder))
            {
                item = null;
                return null;
            }

            return item;
        }
    }
}
