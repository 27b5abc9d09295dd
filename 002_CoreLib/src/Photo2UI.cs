using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;


namespace CoreLib
{
    public class Photo2UI
    {
        /// <summary>
        /// Builds an ImageInformation for a photo file or a folder item; returns null if anything
        /// throws.
        /// </summary>
        public static async Task<ImageInformation> SetPhotoItem(IStorageItem fileFolderItem, bool isFile = true, bool bCameraRollData = false, bool bGetAsyncInfo = true)
        {
            try
            {
                ImageInformation Info = new ImageInformation();
                Local2UI.SetLocalMediaInfo(ref Info, fileFolderItem, isFile, bCameraRollData);
                Info.Name = fileFolderItem.Name;

                if (bGetAsyncInfo)
                {
                    Info = await Local2UI.SetBasicProperties(fileFolderItem, Info) as ImageInformation;
                }
                else
                {
                    Info.bAdvancedInfoRetried = false;
                    Info.bBasicInfoRetrieved = false;
                }

                // Title is derived from Name after the basic properties are set, so it follows any
                // name those properties supply.
                Info.Title = Utils.GetFileNameWithoutExtension(Info.Name);
                if (isFile)
                {
                    ImageProperties InfoImage = null;
                    // Without async info InfoImage stays null, so width, height and the taken date
                    // are skipped.
                    if (bGetAsyncInfo)
                    {
                        InfoImage = await (fileFolderItem as StorageFile).Properties.GetImagePropertiesAsync();
                    }

                    if (InfoImage != null)
                    {
                        Info.Width = InfoImage.Width;
                        Info.Height = InfoImage.Height;
                        // The taken date replaces the modified date only when GetValidFileDate
                        // accepts it; otherwise the file's modified date is kept.
                        Info.DateModified = Utils.GetValidFileDate(InfoImage.DateTaken.DateTime, Info.DateModified);
                        Info.DateYYMMDD = Utils.Date2strMMYY(Info.DateModified);
                        InfoImage = null;
                    }
                }

                return Info;
            }
            catch (Exception ex)
            {
                EventLogger.Log("Photo2UI class SetSpecificItem function got an exception = " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Builds one group entry for a folder, using the first file whose date can be read as the
        /// group's cover and date; returns null if the folder query throws.
        /// </summary>
        public static async Task<ImageGroupInformation> SetPhotoGroupItem(StorageFolder folder)
        {
            try
            {
                // OrderByDate decides which file is tried first as the group cover.
                IReadOnlyList<StorageFile> storageFileList = await (folder.CreateFileQueryWithOptions(new QueryOptions(CommonFileQuery.OrderByDate, null))).GetFilesAsync();
                ImageGroupInformation itemGroup = new ImageGroupInformation();

                itemGroup.MediaStorageItem = new LocalStorageItem()
                {
                    LocalStorageFolder = folder
                };

                Media2UI.SetGroupProperty(ref itemGroup, storageFileList.Count);

                // Folder name is the fallback date label when no file in the folder supplies a
                // date.
                itemGroup.DateYYMMDD = folder.DisplayName;
                itemGroup.Name = folder.DisplayName;
                itemGroup.Title = folder.DisplayName;
                itemGroup.FileCount = storageFileList.Count;

                StorageFile storageFile = null;
                ImageInformation itemImage = null;

                for (int i = 0; i < storageFileList.Count; i++)
                {
                    try
                    {
                        storageFile = storageFileList[i];
                        // This is the same object as itemGroup, so the date lands on the group
                        // itself.
                        ImageGroupInformation itemImageInfo = itemGroup;
                        itemImageInfo.DateModified = await Utils.GetImageFileDate(storageFile);

                        itemImage = new ImageInformation()
                        {
                            MediaStorageItem = new LocalStorageItem()
                            {
                                LocalStorageFolder = storageFile
                            },
                            Path = storageFile.Path,
                            HashVal = storageFile.Path
                        };

                        itemGroup.DateYYMMDD = Utils.Date2strMMYY(itemGroup.DateModified);

                        itemGroup.FolderItem = new FolderItem();
                        itemGroup.FolderItem.FileItem = storageFile;

                        // Only the first file that succeeds is used; a file that throws is logged
                        // and the next one is tried.
                        break;
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log("Photo2UI class SetGroupItem function got an exception = " + ex.Message);
                    }
                }

                // With an empty folder or every file failing, itemImage is null and the inner
                // catch absorbs the resulting exception.
                try
                {
                    storageFile = null;
                    itemImage.MediaStorageItem = null;
                    itemImage = null;

                }
                catch { }

                return itemGroup;
            }
            catch (Exception ex)
            {
                EventLogger.Log("Photo2UI class SetPhotoGroupItem function got an exception = " + ex.Message);
            }
            return null;
        }

    }

}
