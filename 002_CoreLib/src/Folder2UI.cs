/*
 * Builds one display record from a single storage item, treating folders and files differently. A
 * folder is filled by Local2UI.SetLocalMediaInfo and Media2UI.SetFolderProperty, and then gets a
 * count of its direct children that have supported extensions. A file is sent by its extension to
 * the photo, music, video or document builder, and any unknown type falls back to the document
 * builder. Any exception is logged and turns into a null result, which callers such as
 * LocalFolderMgr skip.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using CoreLib.Common;
using Windows.Storage;
using Windows.Storage.Search;
using static CoreLib.MediaCommonInformation;

namespace CoreLib
{
    /// <summary>
    /// Static helper with no state; all input comes from the storage item and the flags passed to
    /// SetSpecificItem.
    /// </summary>
    public class Folder2UI
    {
        /// <summary>
        /// Retrieve folder information from IStorage
        /// MSFT Official recommend. Which mehtod is Read performance Optimization for MSFT Local Access Mode
        /// </summary>
        /// <param name="fileFolderItem">Must use it because the folder access limit</param>
        public static async Task<MediaCommonInformation> SetSpecificItem(IStorageItem fileFolderItem, bool isFile = true, bool isUseStorageName = true, bool bGetAsyncInfo = true)
        {
            try
            {
                MediaCommonInformation item = null;
                // Folders are passed with isFile false, so IsFolder becomes true and HashVal takes
                // the folder's Path.
                if (fileFolderItem.IsOfType(StorageItemTypes.Folder))
                {
                    item = new MediaCommonInformation();
                    // 统一文件夹和文件的处理
                    Local2UI.SetLocalMediaInfo(ref item, fileFolderItem, false);
                    // 文件夹特有属性会做更多一步
                    Media2UI.SetFolderProperty(item);
                    item.Title = item.Name;
                    // The call is not awaited, so FileCount and FolderCount can be set after this
                    // method has already returned the record.
                    UpdateFileAndFolderCountInfor(item);
                } // 此方法一定能够得出结果，只是可能是一个未知文件类型
                else if (((StorageFile)fileFolderItem).IsAvailable)
                {
                    // The extension decides the builder; for example ".jpg" maps to Image_type
                    // only if Utils.GetItemType lists it, and otherwise it reaches the default
                    // case.
                    switch (Utils.GetItemType(Utils.GetFileExtension((StorageFile)fileFolderItem)))
                    {
                        case eItemType.Image_type:
                            ImageInformation pi = await Photo2UI.SetPhotoItem(fileFolderItem, true, false, bGetAsyncInfo);
                            item = pi;
                            break;
                        case eItemType.Music_type:
                            AudioInformation ai = await Music2UI.SetSongItem((StorageFile)fileFolderItem, true, bGetAsyncInfo);
                            item = ai;
                            // Title is set only when the music builder produced a record, which
                            // avoids a null dereference.
                            if (item != null)
                            {
                                item.Title = item.Name;
                            }
                            break;
                        case eItemType.Video_type:
                            VideoInformation vi = await Video2UI.SetVideoItem((StorageFile)fileFolderItem, true, bGetAsyncInfo);
                            item = vi;
                            break;
                        case eItemType.Doc_type:
                            DOCInformation doci = await Doc2UI.SetSpecificItem(fileFolderItem, true, false);
                            item = doci;
                            break;
                        // Unknown extensions still produce a record when the document builder can
                        // read the file, so most available files yield something.
                        default:
                            // 可能是一个未知文件类型，尝试使用默认文件处理方式处理一下，因为微软是可以支持直接读取到Documents文档文件的
                            DOCInformation doc = await Doc2UI.SetSpecificItem(fileFolderItem, true, false);
                            item = doc;
                            break;
                    }
                }
                // When isUseStorageName is true, the storage item's own Name replaces any name the
                // type builder set.
                if (item != null && isUseStorageName)
                {
                    item.Name = fileFolderItem.Name;
                }
                return item;
            }
            catch (Exception e)
            {
                // Returning null instead of throwing lets one bad item be skipped without stopping
                // a whole enumeration.
                EventLogger.Log("Folder2UI class SetSpecificItem function got an exception = " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Counts only the folder's direct children whose extensions are in the combined photo,
        /// music, video and document lists, and does nothing for non-folders.
        /// </summary>
        private static async Task UpdateFileAndFolderCountInfor(MediaCommonInformation item)
        {
            if (item.IsFolder)
            {
                try
                {
                    // This relies on SetLocalMediaInfo having stored a LocalStorageItem; any other
                    // type makes the cast fail, and the catch below handles that.
                    StorageFolder storageFolder = (StorageFolder)(item.MediaStorageItem as LocalStorageItem).LocalStorageFolder;

                    List<string> rFileExtList = new List<string>();
                    rFileExtList.AddRange(Constant.SupportPhotoExtList);
                    rFileExtList.AddRange(Constant.SupportMusicExtList);
                    rFileExtList.AddRange(Constant.SupportVedioExtList);
                    rFileExtList.AddRange(Utils.SupportDocumentExtList);
                    var queryOptions = new QueryOptions(CommonFileQuery.OrderByName, rFileExtList);
                    // Shallow depth means only immediate children are counted, not nested
                    // contents.
                    queryOptions.FolderDepth = FolderDepth.Shallow;

                    var items = await storageFolder.CreateItemQueryWithOptions(queryOptions).GetItemsAsync();
                    item.FileCount = items.Where((Instance) => { return Instance.IsOfType(StorageItemTypes.File); }).Count();
                    item.FolderCount = items.Where((Instance) => { return Instance.IsOfType(StorageItemTypes.Folder); }).Count();
                    // The item list is released and a collection is forced before the method ends.
                    items = null;
                    GC.Collect();
                }
                catch (Exception epc)
                {
                    // On failure the counts keep whatever values they had before.
                    EventLogger.Log("Folder2UI class UpdateFileAndFolderCountInfor function got an exception = " + epc.Message);
                }
            }
        }
    }
}
